// Stand-in for the host program's CaldaVan.UIFramework: the attributes and types its property
// forms read, with only the values the driver uses.
using System;

namespace CaldaVan.UIFramework
{
	public enum UIControlType
	{
		Button, Check, CheckBox, ComboBox, Int, Multi_Selection, Non_Editable_Combo, NumericUpDown, ObjectTable, Text, TextBox
	}

	public enum UIRuleType
	{
		Combo, DisplayType, DisplayWhenTrue, Enable, Hide, ISUnique, Layout, Lower, Maximum, Minimum, MustEnter, Plugin,
		QuickConfigGroup, QuickConfigOrder, TableClass, TrackSelectChange, Trigger, Upper
	}

	public enum LayoutType
	{
		QuickConfig, Tab, TabDown
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public class ControlTypeAttribute : Attribute
	{
		public ControlTypeAttribute(UIControlType controlType)
		{
			ControlType = controlType;
		}

		public UIControlType ControlType { get; private set; }
		public string Label { get; set; }
		public string LabelID { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class RuleTypeAttribute : Attribute
	{
		public RuleTypeAttribute(UIRuleType ruleType)
		{
			RuleType = ruleType;
		}

		public UIRuleType RuleType { get; private set; }
		public string StringValue { get; set; }
		public bool BoolValue { get; set; }
		public long IntValue { get; set; }
		public Type DataType { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class LayoutAttribute : Attribute
	{
		public LayoutAttribute(LayoutType layoutType, bool showTree = true)
		{
			LayoutType = layoutType;
			ShowTree = showTree;
		}

		public LayoutType LayoutType { get; private set; }
		public bool ShowTree { get; private set; }
		public bool HasApply { get; set; }
	}

	/// <summary>
	/// What a form button's method is given, and what it hands back to the host: an error to show,
	/// or the method and event by which the host runs a progress dialog.
	/// </summary>
	public class ButtonData
	{
		public bool UnsavedChanges { get; set; }
		public Action<string> Error { get; set; }
		public bool HasProgressBar { get; set; }
		public string ProgressStartMethodName { get; set; }
		public string ProgressBarTitle { get; set; }
		public string ProgressEventHandlerName { get; set; }
	}

	public class ComboItem
	{
		public ComboItem(string text, object value)
		{
			Text = text;
			Value = value;
		}

		public string Text { get; private set; }
		public object Value { get; private set; }
	}

	public class UIStringTable
	{
	}
}
