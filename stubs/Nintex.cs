// Stand-in for the Nintex Workflow designer API that the adapters call: the host can't be had here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.SharePoint.WorkflowActions;
using Nintex.Workflow.Activities.Adapters;

namespace Nintex.Workflow.Activities.Adapters
{
	public abstract class GenericRenderingAction
	{
		protected ValidationSummary validationSummary = new ValidationSummary();

		/// <summary>The errors that ValidateConfig found, for the host to show.</summary>
		public ValidationSummary ValidationSummary { get { return validationSummary; } }

		public abstract NWActionConfig GetDefaultConfig(GetDefaultConfigContext context);
		public abstract bool ValidateConfig(ActivityContext context);
		public abstract CompositeActivity AddActivityToWorkflow(PublishContext context);
		public abstract NWActionConfig GetConfig(RetrieveConfigContext context);
		public abstract ActionSummary BuildSummary(ActivityContext context);
	}
}

namespace Nintex.Workflow.Design
{
	/// <summary>Only gives this namespace, which the writer's adapter imports, a type.</summary>
	public class DesignNamespace { }
}

namespace Nintex.Workflow.Localization
{
	/// <summary>Only gives this namespace, which the writer's adapter imports, a type.</summary>
	public class LocalizationNamespace { }
}

namespace Nintex.Workflow.ServerControls
{
	public class NintexLayoutsBase : System.Web.UI.Page { }
}

namespace Nintex.Workflow
{
	/// <summary>An action's settings; XmlSerializer writes them as the designer's configuration XML.</summary>
	public class NWActionConfig
	{
		public NWActionConfig() { }
		public NWActionConfig(GenericRenderingAction action) { }

		[XmlArrayItem("Parameter")]
		public ActivityParameter[] Parameters { get; set; }
		public string TLabel { get; set; }

		public Dictionary<string, ActivityParameterHelper> GetParameterHelpers()
		{
			return Parameters.ToDictionary(p => p.Name, p => new ActivityParameterHelper(p));
		}
	}

	public class ActivityParameter
	{
		[XmlAttribute]
		public string Name { get; set; }
		public PrimitiveValue PrimitiveValue { get; set; }
		public NWWorkflowVariable Variable { get; set; }
	}

	public class PrimitiveValue
	{
		[XmlAttribute]
		public string Value { get; set; }
		[XmlAttribute]
		public string ValueType { get; set; }
	}

	public class NWWorkflowVariable
	{
		[XmlAttribute]
		public string Name { get; set; }
	}

	public class ActivityParameterHelper
	{
		private readonly ActivityParameter parameter;

		public ActivityParameterHelper(ActivityParameter parameter) { this.parameter = parameter; }

		/// <summary>The text value, or the name of the variable that takes the value.</summary>
		public string Value { get { return parameter.Variable != null ? parameter.Variable.Name : parameter.PrimitiveValue.Value; } }

		public bool Validate(Type type, ActivityContext context)
		{
			return !string.IsNullOrEmpty(Value) && TypeDescriptor.GetConverter(type).IsValid(Value);
		}

		/// <summary>A variable is bound to the parent workflow's field of that name.</summary>
		public void AssignTo(Activity activity, DependencyProperty property, PublishContext context)
		{
			if (parameter.Variable != null)
				activity.SetBinding(property, new ActivityBind(context.ParentWorkflow.Name, parameter.Variable.Name));
			else
				activity.SetValue(property, parameter.PrimitiveValue.Value);
		}

		public void RetrieveValue(Activity activity, DependencyProperty property, RetrieveConfigContext context)
		{
			ActivityBind bind = activity.GetBinding(property);
			if (bind != null)
				parameter.Variable = new NWWorkflowVariable { Name = bind.Path };
			else
				parameter.PrimitiveValue.Value = (string)activity.GetValue(property);
		}
	}

	public class ActivityReference
	{
		public string Name { get; set; }
		public string AdapterType { get; set; }
	}

	/// <summary>The actions registered from their .nwa files.</summary>
	public static class ActivityReferenceCollection
	{
		private static readonly List<ActivityReference> references = new List<ActivityReference>();

		public static void AddFromNwaFile(string path)
		{
			XElement nwa = XElement.Load(path);
			references.Add(new ActivityReference { Name = (string)nwa.Element("Name"), AdapterType = (string)nwa.Element("AdapterType") });
		}

		public static ActivityReference FindByAdapter(GenericRenderingAction adapter)
		{
			return references.First(r => r.AdapterType == adapter.GetType().FullName);
		}
	}

	/// <summary>Carries the configured label onto the activity.</summary>
	public class ActivityFlags
	{
		private string label;

		public void AddLabelsFromConfig(PublishContext context) { label = context.Config.TLabel; }
		public void AssignTo(Activity activity) { activity.Description = label; }
	}

	public class ActionSummary
	{
		private readonly string text;

		public ActionSummary(string format, params object[] args) { text = string.Format(format, args); }
		public override string ToString() { return text; }
	}

	public enum ValidationSummaryErrorType { Error, BlankValue }

	/// <summary>Each error with the field that it names.</summary>
	public class ValidationSummary : List<KeyValuePair<string, ValidationSummaryErrorType>>
	{
		public void AddError(string field, ValidationSummaryErrorType type)
		{
			Add(new KeyValuePair<string, ValidationSummaryErrorType>(field, type));
		}
	}

	public class GetDefaultConfigContext { }

	public class RetrieveConfigContext : GetDefaultConfigContext
	{
		public Activity Activity { get; set; }
	}

	public class ActivityContext
	{
		public NWActionConfig Configuration { get; set; }
	}

	public class PublishContext
	{
		public NWActionConfig Config { get; set; }
		public Activity ParentWorkflow { get; set; }
		public CompositeActivity ParentActivity { get; set; }
	}

	/// <summary>
	/// Root of a published workflow, with the members that the adapters bind to; the host
	/// compiles each workflow variable as a field of a subclass.
	/// </summary>
	public class PublishedWorkflow : CompositeActivity
	{
		public WorkflowContext __context;
		public int __item;
		public string __list;

		public void Run() { Execute(new ActivityExecutionContext()); }
	}
}
