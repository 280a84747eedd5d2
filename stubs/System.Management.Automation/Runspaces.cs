// Stand-in for Windows PowerShell's runspace API: runs one-line pipelines of snap-in cmdlets and Where-Object.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management.Automation.Runspaces
{
    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace()
        {
            return new Runspace();
        }
    }

    public sealed class Runspace : IDisposable
    {
        internal bool IsOpen;

        internal Runspace()
        {
        }

        public RunspaceConfiguration RunspaceConfiguration { get; } = new RunspaceConfiguration();

        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        public Pipeline CreatePipeline()
        {
            return new Pipeline(this);
        }

        public void Dispose()
        {
            Close();
        }
    }

    public sealed class RunspaceConfiguration
    {
        // Snap-in name -> assembly that holds its cmdlets.
        static readonly Dictionary<string, string> SnapIns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Microsoft.SharePoint.PowerShell", "Microsoft.SharePoint" },
        };

        internal readonly Dictionary<string, Type> Cmdlets = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        internal RunspaceConfiguration()
        {
        }

        public PSSnapInInfo AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            // Only names in the fixed table above count as installed. Windows PowerShell looks the
            // name up among registered snap-ins and throws PSArgumentException for one that is not
            // installed, where this stub sets warning and returns null.
            if (name == null || !SnapIns.TryGetValue(name, out string assemblyName))
            {
                warning = new PSSnapInException($"The Windows PowerShell snap-in '{name}' is not installed on this computer.");
                return null;
            }
            foreach (Type t in Assembly.Load(assemblyName).GetTypes())
            {
                var attr = t.GetCustomAttribute<CmdletAttribute>();
                if (attr != null && !t.IsAbstract && typeof(Cmdlet).IsAssignableFrom(t))
                    Cmdlets[attr.VerbName + "-" + attr.NounName] = t;
            }
            return new PSSnapInInfo();
        }
    }

    public sealed class CommandCollection
    {
        internal readonly List<string> Scripts = new List<string>();

        internal CommandCollection()
        {
        }

        public void AddScript(string scriptContents)
        {
            Scripts.Add(scriptContents);
        }
    }

    public sealed class Pipeline : IDisposable
    {
        readonly Runspace runspace;

        internal Pipeline(Runspace runspace)
        {
            this.runspace = runspace;
        }

        public CommandCollection Commands { get; } = new CommandCollection();

        public Collection<PSObject> Invoke()
        {
            if (!runspace.IsOpen)
                throw new InvalidOperationException("The runspace is not open.");
            var results = new Collection<PSObject>();
            foreach (string script in Commands.Scripts)
                foreach (object o in ScriptRunner.Run(script, runspace.RunspaceConfiguration.Cmdlets))
                    results.Add(o as PSObject ?? new PSObject(o));
            return results;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Parses and runs "cmdlet -Name value ... | Where-Object { $_.P -like "x*" -or ... }".</summary>
    static class ScriptRunner
    {
        enum Kind { Word, String, Block, Pipe }

        struct Token
        {
            public Kind Kind;
            public string Text;
        }

        internal static List<object> Run(string script, Dictionary<string, Type> cmdlets)
        {
            var elements = new List<List<Token>> { new List<Token>() };
            foreach (Token t in Tokenize(script))
            {
                if (t.Kind == Kind.Pipe)
                    elements.Add(new List<Token>());
                else
                    elements[elements.Count - 1].Add(t);
            }
            if (elements.Any(e => e.Count == 0))
                throw new ParseException("An empty pipe element is not allowed.");

            List<object> objects = new List<object>();
            for (int i = 0; i < elements.Count; i++)
            {
                List<Token> e = elements[i];
                if (e[0].Kind != Kind.Word)
                    throw new ParseException($"Expressions are only allowed as the first element of a pipeline: '{e[0].Text}'.");
                if (e[0].Text.Equals("Where-Object", StringComparison.OrdinalIgnoreCase))
                {
                    if (e.Count != 2 || e[1].Kind != Kind.Block)
                        throw new ParameterBindingException("Where-Object: expected one script block { condition }.");
                    Func<object, bool> filter = ParseCondition(e[1].Text);
                    objects = objects.Where(filter).ToList();
                }
                else if (cmdlets.TryGetValue(e[0].Text, out Type type))
                {
                    if (i > 0 && objects.Count > 0)
                        throw new ParameterBindingException($"The input object cannot be bound to any parameters for the command '{e[0].Text}'.");
                    var cmdlet = (Cmdlet)Activator.CreateInstance(type);
                    Bind(cmdlet, e);
                    cmdlet.Output = objects = new List<object>();
                    cmdlet.Run();
                }
                else
                {
                    throw new CommandNotFoundException($"The term '{e[0].Text}' is not recognized as the name of a cmdlet, function, script file, or operable program.");
                }
            }
            return objects;
        }

        static void Bind(Cmdlet cmdlet, List<Token> e)
        {
            var parameters = cmdlet.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetCustomAttribute<ParameterAttribute>() != null).ToList();
            for (int i = 1; i < e.Count; i++)
            {
                Token t = e[i];
                if (t.Kind != Kind.Word || !t.Text.StartsWith("-") || t.Text.Length < 2)
                    throw new ParameterBindingException($"A positional parameter cannot be found that accepts argument '{t.Text}'.");
                string name = t.Text.Substring(1);
                // Only the full parameter name matches here. PowerShell also accepts any
                // unambiguous prefix of a name, positional arguments and switch parameters without
                // a value.
                PropertyInfo prop = parameters.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    ?? throw new ParameterBindingException($"A parameter cannot be found that matches parameter name '{name}'.");
                if (i + 1 >= e.Count || e[i + 1].Kind == Kind.Block || (e[i + 1].Kind == Kind.Word && e[i + 1].Text.StartsWith("-")))
                    throw new ParameterBindingException($"Missing an argument for parameter '{prop.Name}'. Specify a parameter of type '{prop.PropertyType}' and try again.");
                string value = e[++i].Text;
                try
                {
                    // Compiled cmdlets convert string arguments with the current culture (unlike casts in scripts).
                    prop.SetValue(cmdlet, prop.PropertyType == typeof(DateTime) ? DateTime.Parse(value, CultureInfo.CurrentCulture) : (object)value);
                }
                catch (FormatException ex)
                {
                    throw new ParameterBindingException($"Cannot bind parameter '{prop.Name}'. Cannot convert value \"{value}\" to type \"{prop.PropertyType}\". Error: \"{ex.Message}\"", ex);
                }
            }
        }

        // Comparisons joined by -and / -or, equal precedence, left to right.
        static Func<object, bool> ParseCondition(string text)
        {
            List<Token> tokens = Tokenize(text);
            var comparisons = new List<Func<object, bool>>();
            var joins = new List<bool>(); // true = -and
            for (int i = 0; ; i += 4)
            {
                if (i + 2 >= tokens.Count || tokens[i + 1].Kind != Kind.Word)
                    throw new ParseException($"Unsupported condition: {text}");
                comparisons.Add(ParseComparison(tokens[i], tokens[i + 1].Text, tokens[i + 2]));
                if (i + 3 >= tokens.Count)
                    break;
                string join = tokens[i + 3].Kind == Kind.Word ? tokens[i + 3].Text.ToLowerInvariant() : null;
                if (join != "-and" && join != "-or")
                    throw new ParseException($"Unexpected token '{tokens[i + 3].Text}' in condition: {text}");
                joins.Add(join == "-and");
            }
            return o =>
            {
                bool result = comparisons[0](o);
                for (int k = 0; k < joins.Count; k++)
                    result = joins[k] ? result && comparisons[k + 1](o) : result || comparisons[k + 1](o);
                return result;
            };
        }

        static Func<object, bool> ParseComparison(Token left, string op, Token right)
        {
            Func<object, object> l = Operand(left), r = Operand(right);
            switch (op.ToLowerInvariant())
            {
                case "-eq":
                    // Compares the invariant string forms of both sides. PowerShell's -eq converts
                    // the right side to the left side's type, so a property holding 5 compared
                    // with "05" is equal there but not here.
                    return o => string.Equals(Str(l(o)), Str(r(o)), StringComparison.OrdinalIgnoreCase);
                case "-like":
                    return o => Wildcard(Str(r(o))).IsMatch(Str(l(o)));
                default:
                    throw new ParseException($"Unexpected token '{op}' in expression or statement.");
            }
        }

        // "a string" or $_.Property.
        static Func<object, object> Operand(Token t)
        {
            if (t.Kind == Kind.String)
                return o => t.Text;
            // Only one level, as in $_.Name, is accepted, where PowerShell allows any expression
            // as an operand.
            string[] path = t.Text.Split('.');
            if (t.Kind != Kind.Word || path.Length != 2 || path[0] != "$_")
                throw new ParseException($"Unexpected token '{t.Text}' in expression or statement.");
            return o => o.GetType().GetProperty(path[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(o);
        }

        static string Str(object o)
        {
            return System.Convert.ToString(o, CultureInfo.InvariantCulture) ?? "";
        }

        static Regex Wildcard(string pattern)
        {
            // Only * and ? are wildcards here. PowerShell's -like also reads [...] as a character
            // set and a backtick as an escape, both of which this stub matches literally.
            var sb = new StringBuilder("^");
            foreach (char c in pattern)
                sb.Append(c == '*' ? ".*" : c == '?' ? "." : Regex.Escape(c.ToString()));
            return new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
        }

        static List<Token> Tokenize(string s)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '|')
                {
                    tokens.Add(new Token { Kind = Kind.Pipe, Text = "|" });
                    i++;
                }
                else if (c == '"')
                {
                    // A string ends at the next quote and its text is taken as it is. PowerShell
                    // would expand $variables and backtick escapes inside double quotes.
                    int end = s.IndexOf('"', i + 1);
                    if (end < 0)
                        throw new ParseException("The string is missing the terminator: \"");
                    tokens.Add(new Token { Kind = Kind.String, Text = s.Substring(i + 1, end - i - 1) });
                    i = end + 1;
                }
                else if (c == '{')
                {
                    int start = ++i, depth = 1;
                    bool quoted = false;
                    for (; depth > 0; i++)
                    {
                        if (i >= s.Length)
                            throw new ParseException("Missing closing '}' in statement block.");
                        if (s[i] == '"')
                            quoted = !quoted;
                        else if (!quoted && s[i] == '{')
                            depth++;
                        else if (!quoted && s[i] == '}')
                            depth--;
                    }
                    tokens.Add(new Token { Kind = Kind.Block, Text = s.Substring(start, i - start - 1) });
                }
                else if (c == '}' || c == ';' || c == '(' || c == ')')
                {
                    throw new ParseException($"Unexpected token '{c}' in expression or statement.");
                }
                else
                {
                    int start = i;
                    while (i < s.Length && !char.IsWhiteSpace(s[i]) && "|\"{};()".IndexOf(s[i]) < 0)
                        i++;
                    tokens.Add(new Token { Kind = Kind.Word, Text = s.Substring(start, i - start) });
                }
            }
            return tokens;
        }
    }
}
