using System;
using System.Globalization;
using System.Windows.Forms;

internal sealed partial class RequestAssistanceForm
{
    public RequestAssistanceForm(CultureInfo ui)
    {
        System.Threading.Thread.CurrentThread.CurrentUICulture = ui;
        InitializeComponent();

        SetIconAndTitle();
    }

    #region バインド入力可

    private void textChanged(object sender, EventArgs e)
    {
        okButton.Enabled = !string.IsNullOrEmpty(nameBox.Text) && !string.IsNullOrEmpty(contactBox.Text) && !string.IsNullOrEmpty(contentsBox.Text);
    }
    #endregion

    /// <summary>
    /// 使用されているすべてのリソースをクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }


    #region Windows フォーム デザイナーで生成されたコード

    /// <summary>
    /// デザイナー サポートに必要なメソッドです。
    /// このメソッドの内容を
    /// コード エディターで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
        this.nameLabel = new System.Windows.Forms.Label();
        this.nameBox = new System.Windows.Forms.TextBox();
        this.contactLabel = new System.Windows.Forms.Label();
        this.contactBox = new System.Windows.Forms.TextBox();
        this.descLabel = new System.Windows.Forms.Label();
        this.contentsBox = new System.Windows.Forms.TextBox();
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.panel1 = new System.Windows.Forms.Panel();
        ChatEntryPanel = new FormDragBar(LocalizationResources.LocalizationResources_RuntimeUI.RequestAssistanceInformation, 429, this);

        this.panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // nameLabel
        // 
        this.nameLabel.Font = EmbeddedFonts.CreateRegularFont(10f);
        this.nameLabel.AutoSize = true;
        this.nameLabel.Location = new System.Drawing.Point(12, 10);
        this.nameLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.nameLabel.Name = "nameLabel";
        this.nameLabel.Size = new System.Drawing.Size(45, 17);
        this.nameLabel.TabIndex = 0;
        this.nameLabel.Text = LocalizationResources.LocalizationResources_Global.Name;
        // 
        // nameBox
        // 
        this.nameBox.BackColor = Palette.PaleBlue;
        this.nameBox.AcceptsTab = true;
        this.nameBox.Font = EmbeddedFonts.CreateRegularFont(10f);
        this.nameBox.ForeColor = System.Drawing.Color.Black;
        this.nameBox.Location = new System.Drawing.Point(12, 40);
        this.nameBox.Margin = new System.Windows.Forms.Padding(4);
        this.nameBox.Name = "nameBox";
        this.nameBox.Size = new System.Drawing.Size(400, 23);
        this.nameBox.TabIndex = 1;
        // 
        // contactLabel
        // 
        this.contactLabel.Font = EmbeddedFonts.CreateRegularFont(10f);
        this.contactLabel.AutoSize = true;
        this.contactLabel.Location = new System.Drawing.Point(12, 80);
        this.contactLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.contactLabel.Name = "contactLabel";
        this.contactLabel.Size = new System.Drawing.Size(130, 17);
        this.contactLabel.TabIndex = 2;
        this.contactLabel.Text = LocalizationResources.LocalizationResources_RuntimeUI.ContactInformation;
        // 
        // contactBox
        // 
        this.contactBox.BackColor = Palette.PaleBlue;
        this.contactBox.AcceptsTab = true;
        this.contactBox.Font = EmbeddedFonts.CreateRegularFont(10f);
        this.contactBox.ForeColor = System.Drawing.Color.Black;
        this.contactBox.Location = new System.Drawing.Point(12, 110);
        this.contactBox.Margin = new System.Windows.Forms.Padding(4);
        this.contactBox.Name = "contactBox";
        this.contactBox.Size = new System.Drawing.Size(400, 23);
        this.contactBox.TabIndex = 2;
        // 
        // descLabel
        // 
        this.descLabel.AutoSize = true;
        this.descLabel.Font = EmbeddedFonts.CreateRegularFont(10f);
        this.descLabel.Location = new System.Drawing.Point(12, 145);
        this.descLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.descLabel.Name = "descLabel";
        this.descLabel.Size = new System.Drawing.Size(79, 17);
        this.descLabel.TabIndex = 3;
        this.descLabel.Text = LocalizationResources.LocalizationResources_RuntimeUI.Description;
        // 
        // contentsBox
        // 
        this.contentsBox.BackColor = Palette.PaleBlue;
        this.contentsBox.AcceptsTab = true;
        this.contentsBox.Font = EmbeddedFonts.CreateRegularFont(9f);
        this.contentsBox.ForeColor = System.Drawing.Color.Black;
        this.contentsBox.Location = new System.Drawing.Point(12, 175);
        this.contentsBox.Margin = new System.Windows.Forms.Padding(4);
        this.contentsBox.MinimumSize = new System.Drawing.Size(239, 122);
        this.contentsBox.Multiline = true;
        this.contentsBox.Name = "contentsBox";
        this.contentsBox.Size = new System.Drawing.Size(400, 122);
        this.contentsBox.TabIndex = 3;
        // 
        // okButton
        // 
        this.okButton.Font = EmbeddedFonts.CreateRegularFont(10f);
        this.okButton.BackColor = System.Drawing.Color.White;
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Enabled = false;
        this.okButton.ForeColor = System.Drawing.Color.Black;
        this.okButton.Location = new System.Drawing.Point(200, 310);
        this.okButton.Margin = new System.Windows.Forms.Padding(4);
        this.okButton.Name = "okButton";
        this.okButton.Size = new System.Drawing.Size(100, 35);
        this.okButton.TabIndex = 5;
        this.okButton.Text = LocalizationResources.LocalizationResources_Global.Send;
        this.okButton.UseVisualStyleBackColor = false;
        this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.okButton.FlatAppearance.BorderColor = BrandingResources.FormBrandStyle.BUTTON_COLOR;
        this.okButton.Click += (_, __) =>
        {
            SetName(nameBox.Text);
            SetContact(contactBox.Text);
            SetDescription(contentsBox.Text);

            this.Close(); //[OK] ボタン押下で入力内容を保持し、フォームは閉じる
        };
        // 
        // cancelButton
        // 
        this.cancelButton.Font = EmbeddedFonts.CreateRegularFont(10f);
        this.cancelButton.BackColor = System.Drawing.Color.White;
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.ForeColor = System.Drawing.Color.Black;
        this.cancelButton.Location = new System.Drawing.Point(310, 310);
        this.cancelButton.Margin = new System.Windows.Forms.Padding(4);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new System.Drawing.Size(100, 35);
        this.cancelButton.TabIndex = 4;
        this.cancelButton.Text = LocalizationResources.LocalizationResources_Global.Cancel;
        this.cancelButton.UseVisualStyleBackColor = false;
        this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.cancelButton.FlatAppearance.BorderColor = BrandingResources.FormBrandStyle.BUTTON_COLOR;
        this.cancelButton.Click += CancelButton_Click;
        // 
        // panel1
        // 
        this.panel1.BackColor = Palette.LightGrayBackground;
        this.panel1.Controls.Add(this.cancelButton);
        this.panel1.Controls.Add(this.okButton);
        this.panel1.Controls.Add(this.descLabel);
        this.panel1.Controls.Add(this.contentsBox);
        this.panel1.Controls.Add(this.contactLabel);
        this.panel1.Controls.Add(this.contactBox);
        this.panel1.Controls.Add(this.nameLabel);
        this.panel1.Controls.Add(this.nameBox);
        this.panel1.Location = new System.Drawing.Point(1, 40);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(427, 360);
        this.panel1.TabIndex = 9;
        // 
        // RequestAssistanceForm
        // 
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(8, 16);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.Black;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(429, 400);
        this.Controls.Add(ChatEntryPanel);
        this.Controls.Add(this.panel1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SettingsForm";
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Load += (_, __) => //フォームの読み込み時にテキストボックスを尽く監視する
        {
            foreach (var ctrl in this.panel1.Controls)
                if (ctrl is TextBox tx)
                    tx.TextChanged += textChanged;
        };
        this.panel1.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion

    private System.ComponentModel.IContainer components;
    private FormDragBar ChatEntryPanel;
    private System.Windows.Forms.Label nameLabel;
    private System.Windows.Forms.TextBox nameBox;
    private System.Windows.Forms.Label contactLabel;
    private System.Windows.Forms.TextBox contactBox;
    private System.Windows.Forms.Label descLabel;
    private System.Windows.Forms.TextBox contentsBox;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Panel panel1;
}
