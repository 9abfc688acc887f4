/*
 * Shows a borderless window with no taskbar entry, holding a centered localized label and a
 * marquee progress bar. Its start position is manual, so the caller places it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using LocalizationResources;

public sealed class InstallProgressForm : Form
{
    private IContainer components;

    private Label mainLabel;

    private ProgressBar progressBar;

    public InstallProgressForm(CultureInfo culture)
    {
        // The thread keeps this UI culture after construction ends.
        Thread.CurrentThread.CurrentUICulture = culture;
        this.InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.mainLabel = new Label();
        this.progressBar = new ProgressBar();
        this.SuspendLayout();
        this.mainLabel.AutoSize = false;
        this.mainLabel.Location = new Point(0, 13);
        this.mainLabel.Name = ResourceStrings.GetString(-64304644);
        this.mainLabel.Size = new Size(407, 17);
        this.mainLabel.TabIndex = 0;
        this.mainLabel.Text = LocalizationResources.LocalizationResources_RuntimeUI.InstallingUSBPassthroughModule;
        this.mainLabel.TextAlign = ContentAlignment.MiddleCenter;
        this.progressBar.Location = new Point(86, 42);
        this.progressBar.Name = ResourceStrings.GetString(-64304743);
        this.progressBar.Size = new Size(235, 23);
        this.progressBar.Step = 1;
        this.progressBar.Style = ProgressBarStyle.Marquee;
        this.progressBar.TabIndex = 2;
        this.progressBar.Value = 1;
        this.AutoScaleDimensions = new SizeF(8f, 16f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoValidate = AutoValidate.Disable;
        this.ClientSize = new Size(407, 83);
        this.ControlBox = false;
        this.Controls.Add(this.progressBar);
        this.Controls.Add(this.mainLabel);
        this.FormBorderStyle = FormBorderStyle.None;
        this.Name = ResourceStrings.GetString(-64304710);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.Manual;
        this.Text = LocalizationResources.LocalizationResources_RuntimeUI.InstallingUEC;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
