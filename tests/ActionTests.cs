/*
 * Exercises both Excel actions through their adapters, the example host's Publish and the stub
 * site, which maps URL paths onto a temporary folder. Configuration tests cover defaults,
 * validation, summaries and the round trip back to settings. Run tests execute a published
 * workflow against a fresh workbook, and the last test renders the dialog pages.
 */
using System;
using System.IO;
using System.Linq;
using System.Workflow.ComponentModel;
using ClosedXML.Excel;
using Example;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WorkflowActions;
using Nintex.Workflow;
using Nintex.Workflow.Activities.Adapters;
using elvito.NintexExcelReader;
using elvito.NintexExcelWriter;
using Xunit;

/// <summary>The jobs of both actions, through the adapters as the example host calls them.</summary>
public class ActionTests
{
	/// <summary>
	/// Register appends to a static list on every call, so it runs once here, before any test
	/// touches an adapter.
	/// </summary>
	static ActionTests() { Program.Register(); }

	private static GenericRenderingAction Adapter(bool reader)
	{
		return reader ? (GenericRenderingAction)new ExcelReaderAdapter() : new ExcelWriterAdapter();
	}

	/// <summary>A site folder with Mappe.xlsx: Tabelle1 holds the text A1 and the number B1.</summary>
	private static ExampleWorkflow Workflow(out string workbook)
	{
		// Each call gets a new GUID-named folder as the site root, so tests that overwrite the
		// workbook don't disturb each other.
		string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		workbook = Path.Combine(folder, "Mappe.xlsx");
		using (XLWorkbook created = new XLWorkbook())
		{
			created.AddWorksheet("Tabelle1").Cell("A1").Value = "Schrauben";
			created.Worksheet("Tabelle1").Cell("B1").Value = 250;
			created.SaveAs(workbook);
		}
		return new ExampleWorkflow { Name = "Workflow", __context = new WorkflowContext { Web = new SPWeb(folder) } };
	}

	[Fact]
	public void DefaultConfigHasFourParametersAndTheRegisteredLabel()
	{
		NWActionConfig reader = Adapter(true).GetDefaultConfig(new GetDefaultConfigContext());
		NWActionConfig writer = Adapter(false).GetDefaultConfig(new GetDefaultConfigContext());
		Assert.Equal("Daten aus Exceldatei lesen", reader.TLabel);
		Assert.Equal("Daten in Exceldatei schreiben", writer.TLabel);
		Assert.Equal(4, reader.Parameters.Length);
		Assert.Equal(4, writer.Parameters.Length);
		// The reader's fourth parameter names the output variable, so it has a Variable and no
		// PrimitiveValue. Publish fills such a parameter by setting the variable's name.
		Assert.NotNull(reader.Parameters[3].Variable);
		Assert.Null(reader.Parameters[3].PrimitiveValue);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void ValidateConfigPassesFullSettingsAndNamesAnEmptySheet(bool reader)
	{
		// Two adapters are used because validation errors are kept on the adapter instance, and
		// each summary is checked on its own.
		GenericRenderingAction full = Adapter(reader), empty = Adapter(reader);
		Assert.True(Program.Publish(full, new ExampleWorkflow(), "/Mappe.xlsx", "Tabelle1", "A1", "Ergebnis"));
		Assert.False(Program.Publish(empty, new ExampleWorkflow(), "/Mappe.xlsx", "", "A1", "Ergebnis"));
		Assert.Empty(full.ValidationSummary);
		Assert.Equal("Arbeitsblatt", Assert.Single(empty.ValidationSummary).Key);
	}

	[Fact]
	public void SummaryNamesTheWorkbookAndWhatTheActionDoes()
	{
		NWActionConfig config = Adapter(false).GetDefaultConfig(new GetDefaultConfigContext());
		// Only the workbook URL is filled in. The writer's config also serves the reader, since
		// each summary is just its label followed by the quoted URL.
		config.Parameters[0].PrimitiveValue.Value = "/Mappe.xlsx";
		ActivityContext context = new ActivityContext { Configuration = config };
		Assert.Equal("Daten in Exceldatei schreiben: \"/Mappe.xlsx\".", Adapter(false).BuildSummary(context).ToString());
		Assert.Equal("Daten aus Exceldatei lesen: \"/Mappe.xlsx\".", Adapter(true).BuildSummary(context).ToString());
	}

	[Theory, InlineData(true), InlineData(false)]
	public void PublishBindsTheActivityAndGetConfigGivesTheSettingsBack(bool reader)
	{
		string[] settings = { "/Mappe.xlsx", "Tabelle1", "A1", "Ergebnis" };
		ExampleWorkflow workflow = new ExampleWorkflow { Name = "Workflow", __context = new WorkflowContext(), __item = 7, __list = "Liste" };
		Program.Publish(Adapter(reader), workflow, settings);
		dynamic activity = Assert.Single(workflow.Activities);
		Assert.Equal("Tabelle1", activity.SheetName);
		Assert.Equal(Adapter(reader).GetDefaultConfig(new GetDefaultConfigContext()).TLabel, activity.Description);
		Assert.Same(workflow.__context, activity.__Context);
		Assert.Equal(7, activity.__ListItem);
		Assert.Equal("Liste", activity.__ListId);
		if (reader)
		{
			// Writing the output on the activity lands in workflow.Ergebnis. This shows that the
			// fourth setting became a binding to that field rather than a stored text.
			activity.CellValueOutput = "Wert";
			Assert.Equal("Wert", workflow.Ergebnis);
		}
		NWActionConfig reopened = Adapter(reader).GetConfig(new RetrieveConfigContext { Activity = activity });
		// GetConfig rebuilds the settings from the activity. A bound property gives back its
		// variable name and a plain one its stored text, so all four settings return.
		Assert.Equal(settings, reopened.GetParameterHelpers().Values.Select(helper => helper.Value));
		// Settings that lack a parameter fail the publish instead of dropping the step.
		reopened.Parameters = reopened.Parameters.Take(3).ToArray();
		Assert.ThrowsAny<Exception>(() => Adapter(reader).AddActivityToWorkflow(new PublishContext { Config = reopened, ParentWorkflow = workflow, ParentActivity = workflow }));
	}

	[Fact]
	public void ReaderStoresTheTextOfATextAndANumberCell()
	{
		string workbook;
		ExampleWorkflow workflow = Workflow(out workbook);
		// The stub site uses only the URL's path, so this absolute URL and "/Mappe.xlsx" name the
		// same file. B1's number 250 comes back as the text "250".
		Program.Publish(Adapter(true), workflow, "http://intranet/Mappe.xlsx", "Tabelle1", "B1", "Ergebnis");
		workflow.Run();
		Assert.Equal("250", workflow.Ergebnis);
		// Clearing the activities leaves Run to execute only the second reader.
		workflow.Activities.Clear();
		Program.Publish(Adapter(true), workflow, "/Mappe.xlsx", "Tabelle1", "A1", "Ergebnis");
		workflow.Run();
		Assert.Equal("Schrauben", workflow.Ergebnis);
	}

	[Fact]
	public void WriterSavesTheValueAndKeepsTheOtherCells()
	{
		string workbook;
		ExampleWorkflow workflow = Workflow(out workbook);
		Program.Publish(Adapter(false), workflow, "/Mappe.xlsx", "Tabelle1", "A1", "Muttern");
		workflow.Run();
		// Reopening the file from disk shows that SaveBinary rewrote it. B1 still holding 250
		// shows the rest of the workbook survived.
		using (XLWorkbook saved = new XLWorkbook(workbook))
		{
			Assert.Equal("Muttern", saved.Worksheet("Tabelle1").Cell("A1").GetString());
			Assert.Equal(250, saved.Worksheet("Tabelle1").Cell("B1").GetDouble());
		}
	}

	[Fact]
	public void AnUnknownSheetFailsTheRun()
	{
		string workbook;
		ExampleWorkflow workflow = Workflow(out workbook);
		// The sheet name is not checked against the workbook while publishing. The failure appears
		// only when Run makes ClosedXML look the sheet up.
		Program.Publish(Adapter(true), workflow, "/Mappe.xlsx", "Fehlt", "A1", "Ergebnis");
		Assert.Throws<ArgumentException>(() => workflow.Run());
	}

	[Theory, InlineData("ExcelReaderDialog.aspx", "CellValueOutput"), InlineData("ExcelWriterDialog.aspx", "CellValueInput")]
	public void DialogPageRendersItsFourInputs(string page, string value)
	{
		string html = Program.RenderPage(page);
		foreach (string id in new[] { "WorkbookURL", "SheetName", "CellReference", value })
			Assert.Contains("<input id=\"" + id + "\"", html);
	}
}
