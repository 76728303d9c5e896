using System;

// Marks the string field "<Field>PropertyDrawerKey" that holds the balance-sheet key chosen for <Field>.
[AttributeUsage(AttributeTargets.Field)]
public class BalanceSheetPropertyDrawerKeyAttribute : Attribute
{
}
