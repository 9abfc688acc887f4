public sealed class UninstallProgressForm : System.Windows.Forms.Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label statusLabel;
    private System.Windows.Forms.ProgressBar progressBar;

    public UninstallProgressForm(System.Globalization.CultureInfo culture)
    {
        System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
        this.InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.statusLabel = new System.Windows.Forms.Label();
        this.progressBar = new System.Windows.Forms.ProgressBar();
        this.SuspendLayout();
        this.statusLabel.AutoSize = false;
        this.statusLabel.Location = new System.Drawing.Point(0, 13);
        this.statusLabel.Name = ResourceStrings.GetString(-64304812);
        this.statusLabel.Size = new System.Drawing.Size(407, 17);
        this.statusLabel.TabIndex = 0;
        this.statusLabel.Text = LocalizationResources.LocalizationResources_RuntimeUI.RemovingUSBPassthroughModule;
        this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.progressBar.Location = new System.Drawing.Point(86, 42);
        this.progressBar.Name = ResourceStrings.GetString(-64304777);
        this.progressBar.Size = new System.Drawing.Size(235, 23);
        this.progressBar.Step = 1;
        this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        this.progressBar.TabIndex = 2;
        this.progressBar.Value = 1;
        this.AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
        this.ClientSize = new System.Drawing.Size(407, 83);
        this.ControlBox = false;
        this.Controls.Add(this.progressBar);
        this.Controls.Add(this.statusLabel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.Name = ResourceStrings.GetString(-64304874);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        this.Text = LocalizationResources.LocalizationResources_RuntimeUI.UninstallingUEC;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
