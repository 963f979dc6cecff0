/*
 * A page class whose empty load handler adds nothing, leaving all page behaviour to
 * NintexLayoutsBase.
 */
using System;
using System.Web.UI.WebControls;
using Nintex.Workflow.ServerControls;

namespace elvito.NintexExcelWriter
{
    public class ExcelWriterDialog : NintexLayoutsBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
