/*
 * Holds a machine's display title plus an optional fixed-size array of label rows for on-screen
 * readouts. The constructors take one to three labels and leave each row's Value null for the
 * caller to fill in later. Built with only a name, Parameters stays null, and
 * GetNumberOfParameters reports 0 for that case instead of throwing.
 */
using UnityEngine;

public class DisplayParameters
{
    public class DisplayParameter
    {
        public string Name;
        public string Value;

        /// <summary>
        /// Leaves Value null; owners such as GetDisplayParameters assign it on each refresh.
        /// </summary>
        public DisplayParameter(string name)
        {
            Name = name;
        }

        public DisplayParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    public string MachineName;
    public DisplayParameter[] Parameters;

    /// <summary>
    /// Parameters stays null here, so code indexing Parameters directly must not use this overload.
    /// </summary>
    public DisplayParameters(string machineName)
    {
        MachineName = machineName;
    }

    public DisplayParameters(string machineName,
                             string parameter1)
    {
        MachineName = machineName;
        Parameters = new DisplayParameter[1];
        Parameters[0] = new DisplayParameter(parameter1);
    }

    public DisplayParameters(string machineName,
                             string parameter1,
                             string parameter2)
    {
        MachineName = machineName;
        Parameters = new DisplayParameter[2];
        Parameters[0] = new DisplayParameter(parameter1);
        Parameters[1] = new DisplayParameter(parameter2);
    }

    public DisplayParameters(string machineName,
                             string parameter1,
                             string parameter2,
                             string parameter3)
    {
        MachineName = machineName;
        Parameters = new DisplayParameter[3];
        Parameters[0] = new DisplayParameter(parameter1);
        Parameters[1] = new DisplayParameter(parameter2);
        Parameters[2] = new DisplayParameter(parameter3);
    }

    /// <summary>
    /// Null-safe count, for example 2 for the two-label constructor and 0 for the name-only one.
    /// </summary>
    public int GetNumberOfParameters()
    {
        if (Parameters == null)
        {
            return 0;
        }

        return Parameters.Length;
    }
}
