using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BrandingResources;

public sealed class FormDragBar : UserControl
{
  private Form parentForm;
  private IContainer components;
  private Label titleLabel;
  private PictureBox closeButton;
  private PictureBox iconBox;
  private bool isCapturing;
  private bool isMouseDown;
  private int formStartLeft;
  private int formStartTop;
  private Point cursorStart;
  private readonly string title = string.Empty;
  [DllImport("User32.dll", EntryPoint = "GetCursorPos")]
  private static extern bool GetCursorPos(ref Point point);
  public FormDragBar(string text, int width, Form form)
  {
    // Title and width must be set before InitializeComponent, which reads them for the label text
    // and the close button position.
    title = text;
    base.Width = width;
    parentForm = form;
    InitializeComponent();
  }
  /// <summary>
  /// This constructor leaves parentForm null, so a drag or close click on such an instance throws.
  /// </summary>
  public FormDragBar()
  {
    InitializeComponent();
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
    ComponentResourceManager resources = new ComponentResourceManager(typeof(FormDragBar));
    titleLabel = new Label();
    closeButton = new PictureBox();
    iconBox = new PictureBox();
    ((ISupportInitialize)(closeButton)).BeginInit();
    base.SuspendLayout();
    titleLabel.Font = EmbeddedFonts.CreateRegularFont(12f);
    titleLabel.ForeColor = Color.White;
    titleLabel.Location = new Point(35, 8);
    titleLabel.Margin = new Padding(4, 0, 4, 0);
    titleLabel.Name = ResourceStrings.GetString(-64304842);
    titleLabel.AutoSize = true;
    titleLabel.MaximumSize = new Size(base.Width, 23);
    titleLabel.TabIndex = 10;
    titleLabel.Text = title;
    titleLabel.MouseDown += new MouseEventHandler(OnBarMouseDown);
    titleLabel.MouseMove += new MouseEventHandler(OnBarMouseMove);
    titleLabel.MouseUp += new MouseEventHandler(OnBarMouseUp);
    closeButton.Image = (Image)(resources.GetObject(ResourceStrings.GetString(-64304448)));
    closeButton.Location = new Point(base.Width - 40, 5);
    closeButton.Margin = new Padding(2);
    closeButton.Name = ResourceStrings.GetString(-64304415);
    closeButton.Size = new Size(30, 30);
    closeButton.TabIndex = 4;
    closeButton.TabStop = false;
    closeButton.Click += new EventHandler(OnCloseClick);
    iconBox.Image = Image.FromStream(new MemoryStream(AppResources.UbiquityIcon));
    iconBox.SizeMode = PictureBoxSizeMode.Zoom;
    iconBox.Size = new Size(25, 25);
    iconBox.Location = new Point(5, 8);
    this.AutoSize = true;
    this.BackColor = Palette.DarkText;
    base.Controls.Add(iconBox);
    base.Controls.Add(titleLabel);
    base.Controls.Add(closeButton);
    base.Name = ResourceStrings.GetString(-64304397);
    base.Height = 40;
    base.MouseDown += new MouseEventHandler(OnBarMouseDown);
    base.MouseMove += new MouseEventHandler(OnBarMouseMove);
    base.MouseUp += new MouseEventHandler(OnBarMouseUp);
    ((ISupportInitialize)(closeButton)).EndInit();
    base.ResumeLayout(false);
    base.PerformLayout();
  }
  private void OnBarMouseDown(object sender, MouseEventArgs e)
  {
    isMouseDown = true;
    cursorStart = default(Point);
    // Screen coordinates are read directly because e.Location is relative to whichever child
    // raised the event, and the label and bar share these handlers.
    GetCursorPos(ref cursorStart);
    formStartLeft = parentForm.Left;
    formStartTop = parentForm.Top;
  }
  private void OnBarMouseMove(object sender, MouseEventArgs e)
  {
    if (!isMouseDown)
    {
      return;
    }
    // Capture is taken on the first move, not on press, so the bar keeps receiving moves even when
    // the cursor leaves it during a fast drag.
    if (!isCapturing)
    {
      isCapturing = true;
      base.Capture = true;
    }
    Point point = default(Point);
    GetCursorPos(ref point);
    // Offset between the cursor and the form's corner at mouse-down is kept constant; e.g. cursor
    // 500 at press with form left 420 gives offset 80, so cursor 650 puts the form at 570.
    parentForm.Left = point.X - (cursorStart.X - formStartLeft);
    parentForm.Top = point.Y - (cursorStart.Y - formStartTop);
  }
  /// <summary>
  /// Clearing both flags here is what lets the next press start a fresh drag; without it, moves
  /// would keep dragging after release.
  /// </summary>
  private void OnBarMouseUp(object sender, MouseEventArgs e)
  {
    if (isMouseDown)
    {
      isMouseDown = false;
      isCapturing = false;
      base.Capture = false;
    }
  }
  private void OnCloseClick(object sender, EventArgs e)
  {
    parentForm.Close();
  }
}
