/*
 * Lets the user pick a DWG file and opens the level configuration form for it, inside a Teigha
 * service session. The session is opened before the file dialog and closed in the finally block,
 * so it also closes on cancel or on an exception.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace RENSANOR
{
    /// <summary>
    /// 图纸拆分命令：Revit调用的入口。
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class DWG2RevitLevelConfigCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // This true call is paired with the false call in the finally block below. Any new
            // early return must stay inside the try.
            App.TeighaServices.TeighaServicesInstance.InitTeighaService(true);
            try
            {
                using (OpenFileDialog dlgOpen = new OpenFileDialog())
                {
                    dlgOpen.Filter = "DWG文件(*.dwg)|*.dwg";
                    if (dlgOpen.ShowDialog() != DialogResult.OK)
                    {
                        return Result.Cancelled;
                    }
                    // 每次运行都重新加载图纸
                    DWG2RevitLevelConfigForm.DrawingLoaded = false;
                    // 窗口按“\”拆分图纸路径
                    using (DWG2RevitLevelConfigForm dlg = new DWG2RevitLevelConfigForm(commandData, dlgOpen.FileName.Replace('/', '\\')))
                    {
                        dlg.ShowDialog();
                    }
                }
            }
            finally
            {
                App.TeighaServices.TeighaServicesInstance.InitTeighaService(false);
            }
            // The command returns Succeeded whatever result the configuration form closes with.
            // Only cancelling the file dialog returns Cancelled.
            return Result.Succeeded;
        }
    }
}
