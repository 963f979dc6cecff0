using System;
using System.Collections.Generic;
using Nintex.Workflow.Activities.Adapters;
using Nintex.Workflow.Design;
using System.Workflow.ComponentModel;
using System.Diagnostics;
using Nintex.Workflow;
using Nintex.Workflow.Localization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WorkflowActions;
using elvito.ExcelWriter;

namespace elvito.NintexExcelWriter
{
    /// <summary>
    /// Adapter class
    /// </summary>
    public class ExcelWriterAdapter : GenericRenderingAction
    {

        /// <summary>
        /// These names key the config parameters and must stay the same in GetDefaultConfig,
        /// ValidateConfig, AddActivityToWorkflow and GetConfig, or the dictionary lookups throw
        /// KeyNotFoundException.
        /// </summary>
        private const string WorkbookUrlProperty = "WorkbookURL";
        private const string SheetNameProperty = "SheetName";
        private const string CellReferenceProperty = "CellReference";
        private const string CellValueInputProperty = "CellValueInput";

        /// <summary>
        /// Returns a new default NWActionConfig instance for this action. 
        /// This config is used for default values.
        /// </summary>
        /// <param name="context">The Action context.</param>
        /// <returns>NWActionConfig with initialized and populated parameters.</returns>
        public override NWActionConfig GetDefaultConfig(GetDefaultConfigContext context)
        {
            NWActionConfig config = new NWActionConfig(this);

            // Exactly four parameters, all text defaulting to an empty string; ValidateConfig and
            // GetConfig index every one of them by name.
            config.Parameters = new ActivityParameter[4];
            config.Parameters[0] = new ActivityParameter();
            config.Parameters[0].Name = WorkbookUrlProperty;
            config.Parameters[0].PrimitiveValue = new PrimitiveValue();
            config.Parameters[0].PrimitiveValue.Value = String.Empty;
            config.Parameters[0].PrimitiveValue.ValueType = SPFieldType.Text.ToString();

            config.Parameters[1] = new ActivityParameter();
            config.Parameters[1].Name = SheetNameProperty;
            config.Parameters[1].PrimitiveValue = new PrimitiveValue();
            config.Parameters[1].PrimitiveValue.Value = String.Empty;
            config.Parameters[1].PrimitiveValue.ValueType = SPFieldType.Text.ToString();

            config.Parameters[2] = new ActivityParameter();
            config.Parameters[2].Name = CellReferenceProperty;
            config.Parameters[2].PrimitiveValue = new PrimitiveValue();
            config.Parameters[2].PrimitiveValue.Value = String.Empty;
            config.Parameters[2].PrimitiveValue.ValueType = SPFieldType.Text.ToString();

            config.Parameters[3] = new ActivityParameter();
            config.Parameters[3].Name = CellValueInputProperty;
            config.Parameters[3].PrimitiveValue = new PrimitiveValue();
            config.Parameters[3].PrimitiveValue.Value = String.Empty;
            config.Parameters[3].PrimitiveValue.ValueType = SPFieldType.Text.ToString();

            // The default label is the name registered for this adapter, so FindByAdapter must
            // find a registered entry or this line throws.
            config.TLabel = ActivityReferenceCollection.FindByAdapter(this).Name;

            return config;
        }



        /// <summary>
        /// Returns whether the current user input is valid given the provided validation context.
        /// </summary>
        /// <param name="context">The activity validatation context. 
        /// Values can be retrieved from context.Configuration.GetParameterHelpers() using the activity parameter names.
        /// Use ActivityParameterHelper.Validate to verify that a given value is of correct type. 
        /// Validation error message should be added to the validationSummary instance.</param>
        /// <returns>True if the parameter set is valid. False if the configuration is invalid.</returns>
        public override bool ValidateConfig(ActivityContext context)
        {
            // Every check runs even after one fails, so the author sees all missing fields at once
            // rather than one per save.
            bool valid = true;

            Dictionary<string, ActivityParameterHelper> parameters = context.Configuration.GetParameterHelpers();

            if (!parameters[WorkbookUrlProperty].Validate(typeof(string), context))
            {
                valid = false;
                // The first argument is the field label shown in the summary; the other labels are
                // in German to match the designer's language.
                validationSummary.AddError("URL ", ValidationSummaryErrorType.BlankValue);
            }
            if (!parameters[SheetNameProperty].Validate(typeof(string), context))
            {
                valid = false;
                validationSummary.AddError("Arbeitsblatt", ValidationSummaryErrorType.BlankValue);
            }
            if (!parameters[CellReferenceProperty].Validate(typeof(string), context))
            {
                valid = false;
                validationSummary.AddError("Zelle", ValidationSummaryErrorType.BlankValue);
            }
            if (!parameters[CellValueInputProperty].Validate(typeof(string), context))
            {
                valid = false;
                validationSummary.AddError("Wert", ValidationSummaryErrorType.BlankValue);
            }
            return valid;
        }

        /// <summary>
        /// AddActivityToWorkflow
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override CompositeActivity AddActivityToWorkflow(PublishContext context)
        {
            // Any failure while building the activity is traced and then stops the publish.
            try
            {
                Dictionary<string, ActivityParameterHelper> parameters = context.Config.GetParameterHelpers();

                //Create an instance of the activity
                ExcelWriterActivity activity = new ExcelWriterActivity();

                //Assign parameter values from Nintex action parameters to Activity properties
                parameters[WorkbookUrlProperty].AssignTo(activity, ExcelWriterActivity.WorkbookUrlProperty, context);
                // Each AssignTo maps a Nintex parameter onto the activity property of the same
                // meaning; the pairs must match or values land in the wrong field.
                parameters[SheetNameProperty].AssignTo(activity, ExcelWriterActivity.SheetNameProperty, context);
                parameters[CellReferenceProperty].AssignTo(activity, ExcelWriterActivity.CellReferenceProperty, context);
                parameters[CellValueInputProperty].AssignTo(activity, ExcelWriterActivity.CellValueInputProperty, context);

                //bind the activity to runtime parameters
                activity.SetBinding(ExcelWriterActivity.__ContextProperty, new ActivityBind(context.ParentWorkflow.Name, "__context")); //dont change
                // The names "__context", "__item" and "__list" must match the members of the
                // parent workflow, or the binding finds nothing when the workflow runs.
                activity.SetBinding(ExcelWriterActivity.__ListItemProperty, new ActivityBind(context.ParentWorkflow.Name, "__item"));  //dont change
                activity.SetBinding(ExcelWriterActivity.__ListIdProperty, new ActivityBind(context.ParentWorkflow.Name, "__list"));    //dont change

                // Copies the labels the author set in the configuration onto the activity.
                ActivityFlags flags = new ActivityFlags();
                flags.AddLabelsFromConfig(context);
                flags.AssignTo(activity);

                //add the activity to the workflow tree
                context.ParentActivity.Activities.Add(activity);
            }
            catch (Exception e)
            {
                Trace.Write("amx: Fehler in AddActivityToWorkflow: " + e.ToString());
                throw;
            }
            // Null tells the host that no new composite container was created; the activity was
            // added directly to the parent.
            return null;
        }



        /// <summary>
        /// Returns a populated NWActionConfig instance using the properties from the activity instance.
        /// Don't forget to call GetDefaultConfig to populate the default config and assign labels from the activity before populating your own.
        /// </summary>
        /// <param name="context">The activity context.</param>
        /// <returns>NWActionConfig containing the activity properties</returns>
        public override NWActionConfig GetConfig(RetrieveConfigContext context)
        {
            // Starting from the default config supplies the label and all four parameter slots
            // before the stored values overwrite them.
            NWActionConfig config = GetDefaultConfig(context);
            Dictionary<string, ActivityParameterHelper> parameters = config.GetParameterHelpers();
            // Reads each stored activity property back into the matching parameter, so reopening
            // the dialog shows what was published.
            parameters[WorkbookUrlProperty].RetrieveValue(context.Activity, ExcelWriterActivity.WorkbookUrlProperty, context);
            parameters[SheetNameProperty].RetrieveValue(context.Activity, ExcelWriterActivity.SheetNameProperty, context);
            parameters[CellReferenceProperty].RetrieveValue(context.Activity, ExcelWriterActivity.CellReferenceProperty, context);
            parameters[CellValueInputProperty].RetrieveValue(context.Activity, ExcelWriterActivity.CellValueInputProperty, context);
            return config;
        }

        /// <summary>
        /// BuildSummary
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override ActionSummary BuildSummary(ActivityContext context)
        {
            Dictionary<string, ActivityParameterHelper> parameters = context.Configuration.GetParameterHelpers();
            // Only the workbook URL appears in the designer summary; sheet, cell and value are not
            // shown.
            return new ActionSummary("Daten in Exceldatei schreiben: \"{0}\".", parameters[WorkbookUrlProperty].Value);

        }
    }
}
