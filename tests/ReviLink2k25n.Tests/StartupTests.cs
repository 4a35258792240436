using System.Linq;
using Autodesk.Revit.UI;
using Xunit;

namespace ReviLink2k25n.Tests
{
    public class StartupTests
    {
        [Fact]
        public void Probe()
        {
            Session.Open();
            using (Dialogs d = Dialogs.Click("OK"))
            {
                System.Windows.Forms.MessageBox.Show("ciao", "titolo");
                Assert.Equal("", string.Join("\n", d.Seen) + Session.Host.ImportoTotale);
            }
        }
    }
}
