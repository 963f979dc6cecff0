/*
 * Code-behind for the dialog page; page load performs no work.
 */
using System;
using Nintex.Workflow;
using Nintex.Workflow.ServerControls;

namespace elvito.NintexExcelReader
{
    public class ExcelReaderDialog : NintexLayoutsBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
