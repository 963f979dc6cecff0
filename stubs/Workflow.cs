// Stand-in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel): Debian's Mono ships only empty facades of it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace System.Workflow.ComponentModel
{
	/// <summary>
	/// Only Closed exists here, whereas WF3 defines further states such as Executing and Faulting.
	/// </summary>
	public enum ActivityExecutionStatus { Closed }

	public class ActivityExecutionContext { }

	public class DependencyProperty
	{
		public string Name { get; private set; }

		/// <summary>
		/// Ignores propertyType and ownerType, which WF3 records on the property it returns.
		/// </summary>
		public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
		{
			return new DependencyProperty { Name = name };
		}
	}

	/// <summary>Points a property at the member Path of the activity Name up the parent chain.</summary>
	public class ActivityBind
	{
		public ActivityBind(string name, string path) { Name = name; Path = path; }

		public string Name { get; private set; }
		public string Path { get; private set; }
	}

	public class Activity
	{
		private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
		private readonly Dictionary<DependencyProperty, ActivityBind> bindings = new Dictionary<DependencyProperty, ActivityBind>();

		public string Name { get; set; }
		public string Description { get; set; }
		public CompositeActivity Parent { get; internal set; }

		public ActivityBind GetBinding(DependencyProperty property)
		{
			ActivityBind bind;
			bindings.TryGetValue(property, out bind);
			return bind;
		}

		public void SetBinding(DependencyProperty property, ActivityBind bind) { bindings[property] = bind; }

		public object GetValue(DependencyProperty property)
		{
			Activity target;
			FieldInfo field = BoundField(property, out target);
			object value;
			if (field != null)
				return field.GetValue(target);
			values.TryGetValue(property, out value);
			return value;
		}

		public void SetValue(DependencyProperty property, object value)
		{
			Activity target;
			FieldInfo field = BoundField(property, out target);
			if (field != null)
				field.SetValue(target, value);
			else
				values[property] = value;
		}

		/// <summary>
		/// Resolves a bind only to a public field named by Path, on the first ancestor whose Name
		/// matches. WF3 binds can also name properties.
		/// </summary>
		private FieldInfo BoundField(DependencyProperty property, out Activity target)
		{
			ActivityBind bind = GetBinding(property);
			for (target = this; bind != null && target.Name != bind.Name; target = target.Parent) { }
			return bind == null ? null : target.GetType().GetField(bind.Path);
		}

		protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
		{
			return ActivityExecutionStatus.Closed;
		}
	}

	/// <summary>Runs its children in order.</summary>
	public class CompositeActivity : Activity
	{
		public CompositeActivity() { Activities = new ActivityCollection(this); }

		public ActivityCollection Activities { get; private set; }

		protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
		{
			foreach (Activity activity in Activities)
				activity.Execute(executionContext);
			return ActivityExecutionStatus.Closed;
		}
	}

	/// <summary>The children of a composite, each knowing it as its parent.</summary>
	public class ActivityCollection : Collection<Activity>
	{
		private readonly CompositeActivity owner;

		public ActivityCollection(CompositeActivity owner) { this.owner = owner; }

		protected override void InsertItem(int index, Activity item)
		{
			item.Parent = owner;
			base.InsertItem(index, item);
		}
	}
}
