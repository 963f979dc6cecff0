/*
 * Reads one cell of a workbook stored on the SharePoint site and hands its displayed text to the
 * workflow. Execute fetches the file's bytes through the web of the workflow context and loads
 * them with ClosedXML. It then looks up the sheet by name and the cell by its A1-style reference,
 * and assigns the formatted text to CellValueOutput. The file itself is never written.
 */
using System.IO;
using System.Workflow.ComponentModel;
using ClosedXML.Excel;
using Microsoft.SharePoint.WorkflowActions;

namespace elvito.ExcelReader
{
	/// <summary>
	/// Run-time step of the cell-reading action: stores the text of one cell of a workbook on the
	/// site in CellValueOutput, which is bound to a workflow variable.
	/// </summary>
	public class ExcelReaderActivity : Activity
	{
		/// <summary>
		/// Each property keeps its value through its registered DependencyProperty. When the
		/// designer binds a property to a workflow variable, reads and writes go to that variable
		/// instead of to the activity.
		/// </summary>
		public static DependencyProperty WorkbookUrlProperty = DependencyProperty.Register("WorkbookUrl", typeof(string), typeof(ExcelReaderActivity));
		public static DependencyProperty SheetNameProperty = DependencyProperty.Register("SheetName", typeof(string), typeof(ExcelReaderActivity));
		public static DependencyProperty CellReferenceProperty = DependencyProperty.Register("CellReference", typeof(string), typeof(ExcelReaderActivity));
		public static DependencyProperty CellValueOutputProperty = DependencyProperty.Register("CellValueOutput", typeof(string), typeof(ExcelReaderActivity));
		public static DependencyProperty __ContextProperty = DependencyProperty.Register("__Context", typeof(WorkflowContext), typeof(ExcelReaderActivity));
		public static DependencyProperty __ListItemProperty = DependencyProperty.Register("__ListItem", typeof(int), typeof(ExcelReaderActivity));
		public static DependencyProperty __ListIdProperty = DependencyProperty.Register("__ListId", typeof(string), typeof(ExcelReaderActivity));

		public string WorkbookUrl { get { return (string)GetValue(WorkbookUrlProperty); } set { SetValue(WorkbookUrlProperty, value); } }
		public string SheetName { get { return (string)GetValue(SheetNameProperty); } set { SetValue(SheetNameProperty, value); } }
		public string CellReference { get { return (string)GetValue(CellReferenceProperty); } set { SetValue(CellReferenceProperty, value); } }
		public string CellValueOutput { get { return (string)GetValue(CellValueOutputProperty); } set { SetValue(CellValueOutputProperty, value); } }
		public WorkflowContext __Context { get { return (WorkflowContext)GetValue(__ContextProperty); } set { SetValue(__ContextProperty, value); } }
		public int __ListItem { get { return (int)GetValue(__ListItemProperty); } set { SetValue(__ListItemProperty, value); } }
		public string __ListId { get { return (string)GetValue(__ListIdProperty); } set { SetValue(__ListIdProperty, value); } }

		protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
		{
			// The whole file is read into memory first, ClosedXML parses it from the MemoryStream,
			// and the workbook is disposed as soon as the value has been taken.
			using (XLWorkbook workbook = new XLWorkbook(new MemoryStream(__Context.Web.GetFile(WorkbookUrl).OpenBinary())))
			{
				// GetFormattedString gives the text as the cell displays it, so a number cell
				// holding 250 yields "250". An unknown sheet name makes Worksheet throw
				// ArgumentException, which ends the run.
				CellValueOutput = workbook.Worksheet(SheetName).Cell(CellReference).GetFormattedString();
			}
			return ActivityExecutionStatus.Closed;
		}
	}
}
