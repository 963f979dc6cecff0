// Does the host's part for the two actions: registers, configures, checks, publishes, reopens and
// runs them; renders a settings dialog page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WorkflowActions;
using Nintex.Workflow;
using Nintex.Workflow.Activities.Adapters;
using elvito.NintexExcelReader;
using elvito.NintexExcelWriter;

namespace Example
{
	/// <summary>A published workflow with its one variable, as the host compiles it.</summary>
	public class ExampleWorkflow : PublishedWorkflow
	{
		public string Ergebnis;
	}

	public class Program
	{
		/// <summary>Example.exe SITEFOLDER WORKBOOKURL SHEET CELL [VALUE], or Example.exe dialog PAGE</summary>
		public static int Main(string[] args)
		{
			if (args[0] == "dialog")
			{
				Console.Write(RenderPage(args[1]));
				return 0;
			}
			Register();
			ExampleWorkflow workflow = new ExampleWorkflow { Name = "Workflow", __context = new WorkflowContext { Web = new SPWeb(args[0]) } };
			if (args.Length > 4 && !Publish(new ExcelWriterAdapter(), workflow, args[1], args[2], args[3], args[4]))
				return 1;
			if (!Publish(new ExcelReaderAdapter(), workflow, args[1], args[2], args[3], "Ergebnis"))
				return 1;
			workflow.Run();
			Console.WriteLine("Ergebnis: " + workflow.Ergebnis);
			return 0;
		}

		public static void Register()
		{
			ActivityReferenceCollection.AddFromNwaFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExcelReader.nwa"));
			ActivityReferenceCollection.AddFromNwaFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExcelWriter.nwa"));
		}

		/// <summary>Fills the default settings with the values in order, checks, publishes and reopens them.</summary>
		public static bool Publish(GenericRenderingAction adapter, PublishedWorkflow workflow, params string[] values)
		{
			NWActionConfig config = adapter.GetDefaultConfig(new GetDefaultConfigContext());
			for (int i = 0; i < values.Length; i++)
			{
				if (config.Parameters[i].Variable != null)
					config.Parameters[i].Variable.Name = values[i];
				else
					config.Parameters[i].PrimitiveValue.Value = values[i];
			}
			if (!adapter.ValidateConfig(new ActivityContext { Configuration = config }))
			{
				foreach (KeyValuePair<string, ValidationSummaryErrorType> error in adapter.ValidationSummary)
					Console.WriteLine("Fehler: {0} ({1})", error.Key.Trim(), error.Value);
				return false;
			}
			adapter.AddActivityToWorkflow(new PublishContext { Config = config, ParentWorkflow = workflow, ParentActivity = workflow });
			Activity activity = workflow.Activities[workflow.Activities.Count - 1];
			NWActionConfig reopened = adapter.GetConfig(new RetrieveConfigContext { Activity = activity });
			Console.WriteLine("[{0}] {1}", reopened.TLabel, adapter.BuildSummary(new ActivityContext { Configuration = reopened }));
			return true;
		}

		/// <summary>Serves a dialog page as the site's layouts folder would, through ASP.NET's own hosting.</summary>
		public static string RenderPage(string page)
		{
			string layouts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layouts");
			PageHost host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/_layouts", layouts);
			return host.Render(page);
		}
	}

	public class PageHost : MarshalByRefObject
	{
		public string Render(string page)
		{
			StringWriter output = new StringWriter();
			HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, "", output));
			return output.ToString();
		}
	}
}
