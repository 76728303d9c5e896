/*
 * Declares a player tool type that adds no members of its own.
 */
using UnityEngine;
using GoldDigger;

public class DiagnosticTool : PlayerTool
{
}
