namespace X.CommLib.Ziper
{
    public class FileItem
    {
        /// <summary>
        /// 相对于目标目录的路径，以'/'分隔
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 解包后内容的MD5（十六进制）
        /// </summary>
        public string Hash { get; set; }
    }
}
