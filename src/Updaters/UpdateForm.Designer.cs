namespace X.CommLib.Ctrl.Updaters
{
    partial class UpdateForm
    {
        private System.Windows.Forms.TextBox logTextBox;
        private System.Windows.Forms.ProgressBar progressBar;

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.logTextBox = new System.Windows.Forms.TextBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            this.logTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logTextBox.Multiline = true;
            this.logTextBox.ReadOnly = true;
            this.logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ClientSize = new System.Drawing.Size(480, 240);
            this.Controls.Add(this.logTextBox);
            this.Controls.Add(this.progressBar);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "更新";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
