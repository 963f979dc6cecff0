/*
 * Overwrites one cell of a workbook stored on the SharePoint site with the text in CellValueInput.
 * Execute gets the file once through the web of the workflow context, loads its bytes with
 * ClosedXML and sets the cell picked by sheet name and A1-style reference. It then saves the whole
 * workbook to a second stream and writes those bytes back over the same file, so the other cells
 * and sheets are kept.
 */
using System.IO;
using System.Workflow.ComponentModel;
using ClosedXML.Excel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WorkflowActions;

namespace elvito.ExcelWriter
{
    /// <summary>
    /// Run-time step of the cell-writing action: puts CellValueInput into one cell of a workbook
    /// on the site and saves the workbook back.
    /// </summary>
    public class ExcelWriterActivity : Activity
    {
        /// <summary>
        /// As in the reader, each property stores through its DependencyProperty, so a binding to a
        /// workflow variable is honoured. Here CellValueInput is only read, never written.
        /// </summary>
        public static DependencyProperty WorkbookUrlProperty = DependencyProperty.Register("WorkbookUrl", typeof(string), typeof(ExcelWriterActivity));
        public static DependencyProperty SheetNameProperty = DependencyProperty.Register("SheetName", typeof(string), typeof(ExcelWriterActivity));
        public static DependencyProperty CellReferenceProperty = DependencyProperty.Register("CellReference", typeof(string), typeof(ExcelWriterActivity));
        public static DependencyProperty CellValueInputProperty = DependencyProperty.Register("CellValueInput", typeof(string), typeof(ExcelWriterActivity));
        public static DependencyProperty __ContextProperty = DependencyProperty.Register("__Context", typeof(WorkflowContext), typeof(ExcelWriterActivity));
        public static DependencyProperty __ListItemProperty = DependencyProperty.Register("__ListItem", typeof(int), typeof(ExcelWriterActivity));
        public static DependencyProperty __ListIdProperty = DependencyProperty.Register("__ListId", typeof(string), typeof(ExcelWriterActivity));

        public string WorkbookUrl { get { return (string)GetValue(WorkbookUrlProperty); } set { SetValue(WorkbookUrlProperty, value); } }
        public string SheetName { get { return (string)GetValue(SheetNameProperty); } set { SetValue(SheetNameProperty, value); } }
        public string CellReference { get { return (string)GetValue(CellReferenceProperty); } set { SetValue(CellReferenceProperty, value); } }
        public string CellValueInput { get { return (string)GetValue(CellValueInputProperty); } set { SetValue(CellValueInputProperty, value); } }
        public WorkflowContext __Context { get { return (WorkflowContext)GetValue(__ContextProperty); } set { SetValue(__ContextProperty, value); } }
        public int __ListItem { get { return (int)GetValue(__ListItemProperty); } set { SetValue(__ListItemProperty, value); } }
        public string __ListId { get { return (string)GetValue(__ListIdProperty); } set { SetValue(__ListIdProperty, value); } }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // The SPFile is kept in a variable because the same file is both read and then
            // overwritten.
            SPFile file = __Context.Web.GetFile(WorkbookUrl);
            using (XLWorkbook workbook = new XLWorkbook(new MemoryStream(file.OpenBinary())))
            using (MemoryStream saved = new MemoryStream())
            {
                workbook.Worksheet(SheetName).Cell(CellReference).Value = CellValueInput;
                // The workbook is saved to a fresh stream because a MemoryStream built over a
                // fixed byte array cannot grow. ToArray then copies everything written regardless
                // of the stream's position, so no rewind is needed before SaveBinary.
                workbook.SaveAs(saved);
                file.SaveBinary(saved.ToArray());
            }
            return ActivityExecutionStatus.Closed;
        }
    }
}
