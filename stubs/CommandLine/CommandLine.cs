// Stand-in for the outside command-line parser library (CommandLine.dll, 1.9 API), which is not
// served here. Only what the scanner's and the console's ProgramOptions call: Option/OptionArray
// attributes read by reflection, and CommandLineParser.ParseArguments(args, options).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace CommandLine
{
    /// <summary>
    /// Holds only the two names and DefaultValue. In the CommandLine library the attribute also has
    /// HelpText and Required, and ParseArguments returns false when a Required option is absent;
    /// this parser has no such check.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class BaseOptionAttribute : Attribute
    {
        public BaseOptionAttribute(string shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public string ShortName { get; private set; }
        public string LongName { get; private set; }
        public object DefaultValue { get; set; }
    }

    public class OptionAttribute : BaseOptionAttribute
    {
        public OptionAttribute(string shortName, string longName) : base(shortName, longName) { }
    }

    /// <summary>Takes every following value up to the next option.</summary>
    public class OptionArrayAttribute : BaseOptionAttribute
    {
        public OptionArrayAttribute(string shortName, string longName) : base(shortName, longName) { }
    }

    public interface ICommandLineParser
    {
        bool ParseArguments(string[] args, object options);
    }

    public class CommandLineParser : ICommandLineParser
    {
        /// <summary>
        /// Sets each option's default, then the values given in args ("-x value", "--name value",
        /// "--name=value"; a bool option takes no value). False on an unknown option or a missing
        /// or unconvertible value.
        /// </summary>
        public bool ParseArguments(string[] args, object options)
        {
            var found = new List<KeyValuePair<PropertyInfo, BaseOptionAttribute>>();
            foreach (var p in options.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var a = (BaseOptionAttribute)Attribute.GetCustomAttribute(p, typeof(BaseOptionAttribute));
                if (a == null) continue;
                found.Add(new KeyValuePair<PropertyInfo, BaseOptionAttribute>(p, a));
                if (a.DefaultValue != null)
                    p.SetValue(options, Convert(a.DefaultValue, p.PropertyType), null);
            }

            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i], value = null;
                BaseOptionAttribute attr = null;
                PropertyInfo prop = null;
                if (arg.StartsWith("--"))
                {
                    string name = arg.Substring(2);
                    int eq = name.IndexOf('=');
                    if (eq >= 0) { value = name.Substring(eq + 1); name = name.Substring(0, eq); }
                    foreach (var f in found)
                        if (f.Value.LongName == name) { prop = f.Key; attr = f.Value; }
                }
                else if (arg.StartsWith("-") && arg.Length > 1)
                {
                    string name = arg.Substring(1, 1);
                    if (arg.Length > 2) value = arg.Substring(2);
                    foreach (var f in found)
                        if (f.Value.ShortName == name) { prop = f.Key; attr = f.Value; }
                }
                if (prop == null)
                    return false;

                try
                {
                    if (attr is OptionArrayAttribute)
                    {
                        var values = new List<string>();
                        if (value != null) values.Add(value);
                        while (i + 1 < args.Length && !args[i + 1].StartsWith("-"))
                            values.Add(args[++i]);
                        Type elem = prop.PropertyType.GetElementType() ?? typeof(string);
                        Array arr = Array.CreateInstance(elem, values.Count);
                        for (int k = 0; k < values.Count; k++)
                            arr.SetValue(Convert(values[k], elem), k);
                        prop.SetValue(options, arr, null);
                    }
                    else if (prop.PropertyType == typeof(bool) && value == null)
                    {
                        prop.SetValue(options, true, null);
                    }
                    else
                    {
                        if (value == null)
                        {
                            if (i + 1 >= args.Length) return false;
                            value = args[++i];
                        }
                        prop.SetValue(options, Convert(value, prop.PropertyType), null);
                    }
                }
                catch (FormatException) { return false; }
                catch (InvalidCastException) { return false; }
                catch (OverflowException) { return false; }
            }

            return true;
        }

        private static object Convert(object value, Type type)
        {
            if (type.IsInstanceOfType(value)) return value;
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
