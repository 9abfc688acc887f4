using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Xunit;

public class RuntimeUITests
{
    [Theory]
    [InlineData(HostCommand.IsRuntimeConnectedReply, 1, 1)]
    [InlineData(HostCommand.IsRuntimeConnectedReply, 7, 0)]
    [InlineData(HostCommand.ExportConnectionLogReply, 1, 0)]
    [InlineData(HostCommand.ExportConnectionLogReply, 0, 1)]
    [InlineData(HostCommand.GetAnonymousIDReply, 123456, 123456)]
    [InlineData(HostCommand.CloseAssistanceReply, -1, -1)]
    public void RuntimeReplyBecomesTheExitValue(HostCommand reply, int value, int exitValue)
    {
        RuntimeCommandHost host = RuntimeCommandHost.GetInstance();
        host.HandleReply(reply, value);
        Assert.Equal(exitValue, host.GetConnectionState());

        // A message that is not a reply leaves the value.
        host.HandleReply(HostCommand.IsRuntimeConnected, 99);
        Assert.Equal(exitValue, host.GetConnectionState());
    }

    [Theory]
    [InlineData(3025, 9988, 515, true)]
    [InlineData(3025, 1, 515, false)]
    [InlineData(1024, 9988, 515, false)]
    public void TrayDoubleClickOpens(int message, int iconId, int mouse, bool opens)
    {
        using (var form = new Form())
        {
            var tray = new TrayIconService(form, CultureInfo.InvariantCulture);
            var items = new List<DataItem>();
            tray.AddStatusChanged((sender, e) => items.Add(e.Item));
            Message m = Message.Create(form.Handle, message, (IntPtr)iconId, (IntPtr)mouse);
            tray.HandleTrayMessage(ref m);
            Assert.Equal(opens ? new List<DataItem> { DataItem.Open } : new List<DataItem>(), items);
        }
    }
}
