/*
 * Each test opens the dialog modally while Ui.OnDialogs answers it, then reads Accept, CommandName
 * and Command once ShowDialog has returned.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace PaletteSet.Tests
{
    public class AddCommandDialogTests
    {
        [Fact]
        public void EmptyNameOrCommandAlertsAndKeepsDialogOpenUntilCancel()
        {
            AddCommandDialog dialog = new AddCommandDialog("添加快捷命令");
            List<Form> alerts = new List<Form>();
            // An empty name or an empty command each brings an alert, and the dialog stays open.
            // The next Enter therefore reaches the same dialog, and only Cancel closes it.
            // DoesNotContain proves that the Dismiss steps closed the alerts and never the dialog.
            Ui.OnDialogs(Ui.Enter("", "LINE"), Ui.Dismiss(alerts), Ui.Enter("直线", ""), Ui.Dismiss(alerts), Ui.Cancel);
            dialog.ShowDialog();
            Assert.Equal(2, alerts.Count);
            Assert.DoesNotContain(dialog, alerts);
            Assert.False(dialog.Accept);
        }

        [Fact]
        public void GroupDialogReturnsTreePoint()
        {
            // Passing null to Enter leaves the command box as this two-argument constructor set
            // it, and the dialog gives @TreePoint as the command.
            AddCommandDialog dialog = new AddCommandDialog("绘图", "添加命令分组");
            Ui.OnDialogs(Ui.Enter("编辑", null));
            dialog.ShowDialog();
            Assert.True(dialog.Accept);
            Assert.Equal("编辑", dialog.CommandName);
            Assert.Equal("@TreePoint", dialog.Command);
        }
    }
}
