// Stand-in for the docopt.net package (not served by the registries these machines reach),
// written from CommandRunner's one call. It parses the "Usage:" section of a help text (the lines
// up to the first blank line, each starting with the program's name) made of command words,
// <arguments> or UPPER arguments, -flags and --flags, [optional] and (required) groups, a|b
// alternatives and "..." repeats, and matches the command line against it. Every command,
// argument and flag of the usage is a key of the result: a command or flag is true or false (a
// count when repeated), an argument its text or null (a list when repeated). Options that take
// values, option synonyms and the [options] shortcut are not supported.
using System.Collections;
using System.Text.RegularExpressions;

namespace DocoptNet
{
    public sealed class ValueObject
    {
        public ValueObject(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public bool IsTrue => Value is bool b && b;
    }

    public sealed class Docopt
    {
        /// <summary>
        /// Matches <paramref name="argv"/> against the usage of <paramref name="doc"/>. With
        /// <paramref name="help"/>, -h or --help prints the doc; with a <paramref name="version"/>,
        /// --version prints it; both then end the process with 0 when <paramref name="exit"/> is
        /// set. A command line that fits no usage line prints the usage and ends the process with
        /// 1 when <paramref name="exit"/> is set, or throws <see cref="ArgumentException"/>. With
        /// <paramref name="optionsFirst"/>, every word after the first positional one is positional.
        /// </summary>
        public IDictionary<string, ValueObject> Apply(string doc, IEnumerable<string> argv, bool help = true, object version = null, bool optionsFirst = false, bool exit = false)
        {
            string usage = UsageSection(doc);
            List<string> words = usage.Substring(usage.IndexOf(':') + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count == 0)
            {
                throw new ArgumentException("The usage section has no program name.", nameof(doc));
            }
            string program = words[0];
            var patterns = new List<Node>();
            foreach (List<string> line in SplitAt(Tokenize(usage.Substring(usage.IndexOf(':') + 1)), program))
            {
                int position = 0;
                patterns.Add(ParseAlternatives(line, ref position));
            }
            var positional = new List<string>();
            var flags = new List<string>();
            bool onlyPositional = false;
            foreach (string word in argv)
            {
                if (!onlyPositional && word == "--")
                {
                    onlyPositional = true;
                }
                else if (!onlyPositional && word.Length > 1 && word[0] == '-')
                {
                    // Each word starting with '-' is one flag exactly as written, so "-vv" or
                    // "-ab" only matches a usage token spelled the same way, whereas docopt.net
                    // splits stacked short options into -v -v or -a -b.
                    flags.Add(word);
                }
                else
                {
                    positional.Add(word);
                    onlyPositional |= optionsFirst;
                }
            }

            if (help && (flags.Contains("-h") || flags.Contains("--help")))
            {
                // When exit is false, this prints the text and returns an empty dictionary, so
                // callers find none of the usage keys; docopt.net instead throws
                // DocoptExitException carrying the text. The same holds for --version below.
                return Finish(doc.Trim('\r', '\n'), 0, exit);
            }
            if (version != null && flags.Contains("--version"))
            {
                return Finish(version.ToString(), 0, exit);
            }

            var result = new Dictionary<string, ValueObject>();
            foreach (Leaf leaf in patterns.SelectMany(p => p.Leaves()))
            {
                result[leaf.Name] = new ValueObject(leaf.Repeats ? (leaf.Kind == LeafKind.Argument ? new ArrayList() : 0) : (leaf.Kind == LeafKind.Argument ? null : false));
            }

            var state = new State(positional, flags);
            foreach (Node pattern in patterns)
            {
                foreach (State matched in pattern.Match(state))
                {
                    if (matched.Position == positional.Count && matched.UsedFlags.Count == flags.Count)
                    {
                        foreach (KeyValuePair<string, object> value in matched.Values)
                        {
                            result[value.Key] = new ValueObject(value.Value);
                        }
                        return result;
                    }
                }
            }
            if (exit)
            {
                Console.Error.WriteLine(usage.Trim('\r', '\n'));
                Environment.Exit(1);
            }
            // docopt.net reports a command line that fits no usage line with
            // DocoptInputErrorException, whereas this stub throws ArgumentException, so a catch
            // written for the docopt.net type misses it.
            throw new ArgumentException(usage.Trim('\r', '\n'), nameof(argv));
        }

        private static IDictionary<string, ValueObject> Finish(string text, int code, bool exit)
        {
            Console.WriteLine(text);
            if (exit)
            {
                Environment.Exit(code);
            }
            return new Dictionary<string, ValueObject>();
        }

        private static string UsageSection(string doc)
        {
            Match match = Regex.Match(doc, @"usage:.*?(?=\r?\n[ \t]*\r?\n|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
            {
                throw new ArgumentException("The doc has no \"usage:\" section.", nameof(doc));
            }
            return match.Value;
        }

        private static List<string> Tokenize(string text) =>
            Regex.Replace(text, @"(\[|\]|\(|\)|\||\.\.\.)", " $1 ").Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();

        private static IEnumerable<List<string>> SplitAt(List<string> tokens, string program)
        {
            List<string> line = null;
            foreach (string token in tokens)
            {
                if (token == program)
                {
                    if (line != null)
                    {
                        yield return line;
                    }
                    line = new List<string>();
                }
                else
                {
                    line?.Add(token);
                }
            }
            if (line != null)
            {
                yield return line;
            }
        }

        private static Node ParseAlternatives(List<string> tokens, ref int position)
        {
            var alternatives = new List<Node> { ParseSequence(tokens, ref position) };
            while (position < tokens.Count && tokens[position] == "|")
            {
                position++;
                alternatives.Add(ParseSequence(tokens, ref position));
            }
            return alternatives.Count == 1 ? alternatives[0] : new Either(alternatives);
        }

        private static Node ParseSequence(List<string> tokens, ref int position)
        {
            var items = new List<Node>();
            while (position < tokens.Count && tokens[position] is not ("|" or "]" or ")"))
            {
                string token = tokens[position++];
                Node item;
                if (token is "[" or "(")
                {
                    item = ParseAlternatives(tokens, ref position);
                    string close = token == "[" ? "]" : ")";
                    if (position >= tokens.Count || tokens[position++] != close)
                    {
                        throw new ArgumentException($"Unmatched \"{token}\" in the usage.");
                    }
                    if (token == "[")
                    {
                        item = new Optional(item);
                    }
                }
                else if (token == "options")
                {
                    continue;
                }
                else
                {
                    item = new Leaf(token);
                }
                if (position < tokens.Count && tokens[position] == "...")
                {
                    position++;
                    item = new OneOrMore(item);
                }
                items.Add(item);
            }
            return new Sequence(items);
        }

        private enum LeafKind
        {
            Command,
            Argument,
            Flag
        }

        /// <summary>
        /// A partial match: the next positional word and the values set so far.
        /// </summary>
        private sealed class State
        {
            public State(List<string> positional, List<string> flags)
            {
                Positional = positional;
                Flags = flags;
            }

            public List<string> Positional { get; }

            public List<string> Flags { get; }

            public int Position { get; private set; }

            public HashSet<int> UsedFlags { get; private set; } = new HashSet<int>();

            public Dictionary<string, object> Values { get; private set; } = new Dictionary<string, object>();

            public State With(Leaf leaf, string word, int flag)
            {
                var next = new State(Positional, Flags)
                {
                    Position = Position + (word != null ? 1 : 0),
                    UsedFlags = new HashSet<int>(UsedFlags),
                    Values = new Dictionary<string, object>(Values)
                };
                if (flag >= 0)
                {
                    next.UsedFlags.Add(flag);
                }
                object value = leaf.Kind == LeafKind.Argument ? word : true;
                if (leaf.Repeats)
                {
                    next.Values.TryGetValue(leaf.Name, out object old);
                    value = leaf.Kind == LeafKind.Argument ? new ArrayList((ICollection)old ?? new ArrayList()) { word } : (int)(old ?? 0) + 1;
                }
                next.Values[leaf.Name] = value;
                return next;
            }
        }

        private abstract class Node
        {
            public abstract IEnumerable<State> Match(State state);

            public abstract IEnumerable<Leaf> Leaves();

            public virtual void MarkRepeating()
            {
                foreach (Leaf leaf in Leaves())
                {
                    leaf.Repeats = true;
                }
            }
        }

        private sealed class Leaf : Node
        {
            public Leaf(string token)
            {
                Name = token;
                Kind = token.StartsWith("-") ? LeafKind.Flag
                    : (token.StartsWith("<") && token.EndsWith(">")) || (token.Any(char.IsLetter) && token == token.ToUpperInvariant()) ? LeafKind.Argument
                    : LeafKind.Command;
            }

            public string Name { get; }

            public LeafKind Kind { get; }

            public bool Repeats { get; set; }

            public override IEnumerable<Leaf> Leaves()
            {
                yield return this;
            }

            public override IEnumerable<State> Match(State state)
            {
                if (Kind == LeafKind.Flag)
                {
                    int flag = Enumerable.Range(0, state.Flags.Count).FirstOrDefault(i => state.Flags[i] == Name && !state.UsedFlags.Contains(i), -1);
                    if (flag >= 0)
                    {
                        yield return state.With(this, null, flag);
                    }
                    yield break;
                }
                if (state.Position < state.Positional.Count)
                {
                    string word = state.Positional[state.Position];
                    if (Kind == LeafKind.Argument || word == Name)
                    {
                        yield return state.With(this, word, -1);
                    }
                }
            }
        }

        private sealed class Sequence : Node
        {
            private readonly List<Node> items;

            public Sequence(List<Node> items)
            {
                this.items = items;
            }

            public override IEnumerable<Leaf> Leaves() => items.SelectMany(item => item.Leaves());

            public override IEnumerable<State> Match(State state) => MatchFrom(0, state);

            private IEnumerable<State> MatchFrom(int index, State state)
            {
                if (index == items.Count)
                {
                    yield return state;
                    yield break;
                }
                foreach (State next in items[index].Match(state))
                {
                    foreach (State last in MatchFrom(index + 1, next))
                    {
                        yield return last;
                    }
                }
            }
        }

        private sealed class Optional : Node
        {
            private readonly Node item;

            public Optional(Node item)
            {
                this.item = item;
            }

            public override IEnumerable<Leaf> Leaves() => item.Leaves();

            public override IEnumerable<State> Match(State state) => item.Match(state).Append(state);
        }

        private sealed class Either : Node
        {
            private readonly List<Node> alternatives;

            public Either(List<Node> alternatives)
            {
                this.alternatives = alternatives;
            }

            public override IEnumerable<Leaf> Leaves() => alternatives.SelectMany(item => item.Leaves());

            public override IEnumerable<State> Match(State state) => alternatives.SelectMany(item => item.Match(state));
        }

        private sealed class OneOrMore : Node
        {
            private readonly Node item;

            public OneOrMore(Node item)
            {
                this.item = item;
                item.MarkRepeating();
            }

            public override IEnumerable<Leaf> Leaves() => item.Leaves();

            public override IEnumerable<State> Match(State state)
            {
                foreach (State next in item.Match(state))
                {
                    if (next.Position == state.Position && next.UsedFlags.Count == state.UsedFlags.Count)
                    {
                        continue;
                    }
                    foreach (State more in Match(next))
                    {
                        yield return more;
                    }
                    yield return next;
                }
            }
        }
    }
}
