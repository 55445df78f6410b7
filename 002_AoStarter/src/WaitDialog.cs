using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Displays a waiting message
/// </summary>
public sealed class WaitDialog : Form
{
    #region Fields
    /// <summary>
    /// Components of the form
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Label displaying the message
    /// </summary>
    private Label messageLabel;
    #endregion
    #region Ctor
    /// <summary>
    /// Creates a new instance of the <see cref="WaitDialog"/> form
    /// </summary>
    public WaitDialog()
    {
        // All layout and the initial text come from InitializeComponent; SetMessage replaces the
        // text afterwards.
        InitializeComponent();
    }
    #endregion
    #region Destructing
    /// <summary>
    /// Release resources
    /// </summary>
    /// <param name="disposing">Define whether or not managed resources will be released</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion
    #region Layout
    /// <summary>
    /// Builds the controls of the form
    /// </summary>
    private void InitializeComponent()
    {
        this.messageLabel = new Label();
        this.SuspendLayout();
        // 
        // messageLabel
        // 
        this.messageLabel.AutoSize = true;
        this.messageLabel.Location = new Point(99, 30);
        this.messageLabel.Name = StringDecoder.Lookup(-222777073);
        this.messageLabel.Size = new Size(83, 15);
        this.messageLabel.TabIndex = 0;
        this.messageLabel.Text = StringDecoder.Lookup(-222787893);
        // 
        // WaitDialog
        // 
        this.AutoScaleDimensions = new SizeF(7F, 15F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new Size(280, 75);
        this.ControlBox = false;
        this.Controls.Add(this.messageLabel);
        this.Cursor = Cursors.WaitCursor;
        this.Font = new Font(StringDecoder.Lookup(-222787884), 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringDecoder.Lookup(-222787783);
        this.Text = StringDecoder.Lookup(-222787783);
        this.TopMost = true;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion
    #region Public methods
    /// <summary>
    /// Defines the text which will be displayed
    /// </summary>
    /// <param name="message">message to display</param>
    public void SetMessage(string message)
    {
        // The label auto-sizes, so long messages can grow past the fixed 280 by 75 client area.
        this.messageLabel.Text = message;
    }
    #endregion
}
