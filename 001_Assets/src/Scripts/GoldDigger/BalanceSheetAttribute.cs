using System;

// Marks a class or a field whose value comes from the balance sheet (BalanceSheetManager.ReloadValues).
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
public class BalanceSheetAttribute : Attribute
{
	public string DefaultKey { get; set; }
}
