namespace AutoHotKey.Controls
{
    partial class AboutForm
    {
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.LinkLabel lnkTelviLor;
        private System.Windows.Forms.Label lblTelviLor;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
