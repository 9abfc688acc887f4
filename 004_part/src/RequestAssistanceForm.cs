/*
 * Collects a user's name, contact information and problem description for an assistance request,
 * and exposes them after the dialog closes. The OK button's handler copies the three text boxes
 * through the private setters and then closes the form. Cancel closes without storing anything, so
 * the getters return null unless OK ran. Property-change handlers live in one delegate field that
 * is updated by compare-and-swap.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// サポート依頼ウィンドウ
/// </summary>
internal sealed partial class RequestAssistanceForm : Form
{
    /// <summary>
    /// Stays null until OK is clicked, and the OK button is enabled only while all three boxes are
    /// non-empty.
    /// </summary>
    private string name;
    private string contact;
    private string description;
    private PropertyChangedEventHandler propertyChanged;

    public string GetUserName()
    {
        return this.name;
    }

    private void SetName(string value)
    {
        this.name = value;
    }

    public string GetContactInformation()
    {
        return this.contact;
    }

    private void SetContact(string value)
    {
        this.contact = value;
    }

    public string GetDescription()
    {
        return this.description;
    }

    private void SetDescription(string value)
    {
        this.description = value;
    }

    private void SetIconAndTitle()
    {
        // The icon is built from the branding byte array through a stream, and the title inserts
        // the product display name into a localized format string.
        base.Icon = new System.Drawing.Icon(new MemoryStream(BrandingResources.AppResources.UbiquityIcon));
        this.Text = string.Format(LocalizationResources.LocalizationResources_RuntimeUI.ProductDisplayNameChat, BrandingResources.AppResources.ProductDisplayName);
    }

    private void CancelButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    public void AddPropertyChanged(PropertyChangedEventHandler value)
    {
        // Adds a handler without a lock: it combines the handler onto a snapshot and publishes the
        // result only if the field still equals that snapshot. If another thread changed the field
        // first, CompareExchange returns the newer value and the loop retries with it.
        var current = this.propertyChanged;
        PropertyChangedEventHandler comparand;
        do
        {
            comparand = current;
            var combined = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
            current = Interlocked.CompareExchange(ref this.propertyChanged, combined, comparand);
        } while (current != comparand);
    }

    public void RemovePropertyChanged(PropertyChangedEventHandler value)
    {
        var current = this.propertyChanged;
        PropertyChangedEventHandler comparand;
        do
        {
            comparand = current;
            // Delegate.Remove yields null once the last handler is gone, and leaves the list
            // unchanged if the handler was never added.
            var removed = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
            current = Interlocked.CompareExchange(ref this.propertyChanged, removed, comparand);
        } while (current != comparand);
    }

    protected void OnPropertyChanged(string propertyName)
    {
        // The local copy keeps a concurrent removal from nulling the field between the null check
        // and the call.
        var @event = this.propertyChanged;
        if (@event != null)
        {
            @event(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
