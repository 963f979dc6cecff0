/*
 * Exposes a workflow designer action with three text inputs and one output variable, and maps them
 * onto ExcelReaderActivity. GetDefaultConfig defines the parameter set, and ValidateConfig checks
 * it. AddActivityToWorkflow builds and inserts the activity when the workflow is published.
 * GetConfig rebuilds that set from a saved activity, and BuildSummary describes it. The four name
 * constants key the parameter helper dictionaries in every method.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Nintex.Workflow;
using Nintex.Workflow.Activities.Adapters;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WorkflowActions;
using elvito.ExcelReader;


namespace elvito.NintexExcelReader
{
	public class ExcelReaderAdapter : GenericRenderingAction
	{
		/// <summary>
		/// These names must match across all methods, because a missing key makes the dictionary
		/// indexer throw KeyNotFoundException.
		/// </summary>
		private const string WorkbookUrlProperty = "WorkbookURL";
		private const string SheetNameProperty = "SheetName";
		private const string CellReferenceProperty = "CellReference";
		private const string CellValueOutputProperty = "CellValueOutput";

		public override NWActionConfig GetDefaultConfig(GetDefaultConfigContext context)
		{
			NWActionConfig config = new NWActionConfig(this);


			// Slots 0 to 2 hold empty text primitives for the inputs; slot 3 holds a workflow
			// variable so the designer asks for a variable to receive the result.
			config.Parameters = new ActivityParameter[4];

			config.Parameters[0] = new ActivityParameter();
			config.Parameters[0].Name = WorkbookUrlProperty;
			config.Parameters[0].PrimitiveValue = new PrimitiveValue();
			config.Parameters[0].PrimitiveValue.Value = string.Empty;
			config.Parameters[0].PrimitiveValue.ValueType = SPFieldType.Text.ToString();

			config.Parameters[1] = new ActivityParameter();
			config.Parameters[1].Name = SheetNameProperty;
			config.Parameters[1].PrimitiveValue = new PrimitiveValue();
			config.Parameters[1].PrimitiveValue.Value = string.Empty;
			config.Parameters[1].PrimitiveValue.ValueType = SPFieldType.Text.ToString();

			config.Parameters[2] = new ActivityParameter();
			config.Parameters[2].Name = CellReferenceProperty;
			config.Parameters[2].PrimitiveValue = new PrimitiveValue();
			config.Parameters[2].PrimitiveValue.Value = string.Empty;
			config.Parameters[2].PrimitiveValue.ValueType = SPFieldType.Text.ToString();

			config.Parameters[3] = new ActivityParameter();
			config.Parameters[3].Name = CellValueOutputProperty;
			config.Parameters[3].Variable = new NWWorkflowVariable();
			
			// The label comes from the activity reference entry registered for this adapter.
			config.TLabel = ActivityReferenceCollection.FindByAdapter(this).Name; 

			return config;
		}

		public override bool ValidateConfig(ActivityContext context)
		{
 			// Every parameter is checked even after a failure, so the summary gets one error per
 			// invalid field instead of stopping at the first.
 			bool boReturn = true;

			Dictionary<string, ActivityParameterHelper> parameterHelpers = context.Configuration.GetParameterHelpers();
			if (!parameterHelpers[WorkbookUrlProperty].Validate(typeof(string), context))
			{
				boReturn = false;
				validationSummary.AddError("URL ", ValidationSummaryErrorType.Error);
			}
			
			if (!parameterHelpers[SheetNameProperty].Validate(typeof(string), context))
			{
				boReturn = false;
				validationSummary.AddError("Arbeitsblatt", ValidationSummaryErrorType.Error);
			}
			
			if(!parameterHelpers[CellReferenceProperty].Validate(typeof(string), context))
			{
				boReturn = false;
				validationSummary.AddError("Zelle", ValidationSummaryErrorType.Error);
			}

			// The output variable is also validated as a string target.
			if (!parameterHelpers[CellValueOutputProperty].Validate(typeof(string), context))
			{
				boReturn = false;
				validationSummary.AddError("Speichern in ", ValidationSummaryErrorType.Error);
			}

			return boReturn;
		}

		public override CompositeActivity AddActivityToWorkflow(PublishContext context)
		{
			try
			{
				Dictionary<string, ActivityParameterHelper> parameterHelpers = context.Config.GetParameterHelpers();

				// A new activity instance is created for each publish and filled from the
				// configured parameter values.
				ExcelReaderActivity activity = new ExcelReaderActivity();
                                               
				parameterHelpers[WorkbookUrlProperty].AssignTo(activity, ExcelReaderActivity.WorkbookUrlProperty, context);
				parameterHelpers[SheetNameProperty].AssignTo(activity, ExcelReaderActivity.SheetNameProperty, context);
				parameterHelpers[CellReferenceProperty].AssignTo(activity, ExcelReaderActivity.CellReferenceProperty, context);
				parameterHelpers[CellValueOutputProperty].AssignTo(activity, ExcelReaderActivity.CellValueOutputProperty, context);
				
				// Binds the activity's context, item and list properties by name to the parent
				// workflow's __context, __item and __list members, which are resolved at run time.
				activity.SetBinding(ExcelReaderActivity.__ContextProperty, new ActivityBind(context.ParentWorkflow.Name, "__context"));
				activity.SetBinding(ExcelReaderActivity.__ListItemProperty, new ActivityBind(context.ParentWorkflow.Name, "__item"));
				activity.SetBinding(ExcelReaderActivity.__ListIdProperty, new ActivityBind(context.ParentWorkflow.Name, "__list"));
																
				// Labels from the configuration are copied onto the activity through these flags.
				ActivityFlags flags = new ActivityFlags();

				flags.AddLabelsFromConfig(context);

				flags.AssignTo(activity);

				// The activity is attached here, directly under the parent.
				context.ParentActivity.Activities.Add(activity);
			}
			catch (Exception ex)
			{
				// The exception is traced and then rethrown with its original stack, so publishing
				// still fails.
				Trace.Write("amx: Fehler in AddActivityToWorkflow: " + ex.ToString());
				throw;
			}
			// Null is returned in place of a composite, because the activity is already attached
			// to ParentActivity.
			return null;
		}

		public override NWActionConfig GetConfig(RetrieveConfigContext context)
		{
			// Starting from the defaults ensures all four parameters exist with their names and
			// types before the saved activity's values overwrite them.
			NWActionConfig configToReturn = GetDefaultConfig(context);
			Dictionary<string, ActivityParameterHelper> parameterHelpers = configToReturn.GetParameterHelpers();

			parameterHelpers[WorkbookUrlProperty].RetrieveValue(context.Activity, ExcelReaderActivity.WorkbookUrlProperty, context);
			parameterHelpers[SheetNameProperty].RetrieveValue(context.Activity, ExcelReaderActivity.SheetNameProperty, context);
			parameterHelpers[CellReferenceProperty].RetrieveValue(context.Activity, ExcelReaderActivity.CellReferenceProperty, context);
			parameterHelpers[CellValueOutputProperty].RetrieveValue(context.Activity, ExcelReaderActivity.CellValueOutputProperty, context);
			

			return configToReturn;
		}

		public override ActionSummary BuildSummary(ActivityContext context)
		{
			Dictionary<string, ActivityParameterHelper> parameterHelpers = context.Configuration.GetParameterHelpers();

			// Only the workbook URL appears in the summary, substituted for {0}.
			return new ActionSummary("Daten aus Exceldatei lesen: \"{0}\".", parameterHelpers[WorkbookUrlProperty].Value);
		}
	
	}
}
