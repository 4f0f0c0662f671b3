using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace RENSANOR.Tests
{
    public class CommandTests
    {
        [Fact]
        public void Start_OpensTheSplitWindowOnTheChosenDrawing()
        {
            Ui.Run(() =>
            {
                ExternalCommandData data = Ui.NewDocument();
                int nSheets = -1;
                Ui.Answer(Ui.ChooseFile(Ui.SamplePath), Ui.Click("Yes"), Ui.On<DWG2RevitLevelConfigForm>(f =>
                {
                    nSheets = Ui.Field<ListView>(f, "lvwDrawingList").Items.Count;
                    f.Close();
                }));
                string strMessage = "";
                Result result = new DWG2RevitLevelConfigCmd().Execute(data, ref strMessage, new ElementSet());
                Assert.Equal(Result.Succeeded, result);
                Assert.Equal(3, nSheets);
            });
        }

        [Fact]
        public void Start_CancelledFileDialogChangesNothing()
        {
            Ui.Run(() =>
            {
                ExternalCommandData data = Ui.NewDocument();
                int nElements = new FilteredElementCollector(data.Application.ActiveUIDocument.Document).OfClass(typeof(Element)).ToElements().Count;
                Ui.Answer(Ui.Click("Cancel"));
                string strMessage = "";
                Assert.Equal(Result.Cancelled, new DWG2RevitLevelConfigCmd().Execute(data, ref strMessage, new ElementSet()));
                Assert.Equal(nElements, new FilteredElementCollector(data.Application.ActiveUIDocument.Document).OfClass(typeof(Element)).ToElements().Count);
            });
        }
    }
}
