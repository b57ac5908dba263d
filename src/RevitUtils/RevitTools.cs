/*
 * Holds the Revit UI application in a static property and derives the application, active UI
 * document and active document from it on each read, so later calls follow whichever document is
 * active. Also runs model changes inside named transactions and shows message dialogs.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using RvtApp = Autodesk.Revit.ApplicationServices.Application;

namespace RevitUtils
{
    public class RevitTools
    {
        public static UIApplication RevitUIApp { get; set; }
        public static Autodesk.Revit.ApplicationServices.Application RevitApp { get => RevitUIApp.Application; }
        public static UIDocument RevitUIDoc { get => RevitUIApp.ActiveUIDocument; }
        /// <summary>
        /// Null whenever ActiveUIDocument is null, so callers that build transactions on it need an
        /// open document.
        /// </summary>
        public static Document RevitDoc { get => RevitUIDoc?.Document; }


        #region 操作模型
        /// <summary>
        /// 修改文件
        /// </summary>
        /// <param name="action"></param>
        /// <param name="commit"></param>
        public static void DoTransaction(Action action, string transactionName, bool commit = true)
        {
            using (Transaction trans = new Transaction(RevitDoc, transactionName))
            {
                // Any exception from Start, the action or Commit rolls back and shows its message
                // in a dialog instead of propagating. With commit false, the started transaction
                // is rolled back when the using block disposes it.
                try
                {
                    trans.Start();
                    action.Invoke();
                    if (commit)
                        trans.Commit();
                }
                catch (Exception e)
                {
                    trans.RollBack();
                    TaskDialog.Show("Error", e.Message);
                }
            }
        }
        public static void DoTransaction(Action action, bool commit = true)
        {
            // Same behaviour, under the fixed transaction name "transaction".
            DoTransaction(action, "transaction", commit);
        }
        #endregion

        #region 公共方法
        public static void ShowMessageBox(string context, string title = "Information")
        {
            TaskDialog.Show(title, context);
        }
        #endregion

    }
}
