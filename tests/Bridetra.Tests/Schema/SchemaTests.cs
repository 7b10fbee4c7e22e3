using Microsoft.SqlServer.TransactSql.ScriptDom;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Bridetra.Tests.Schema
{
    /// <summary>
    /// Holds db/Bridetra.sql against the SQL written in the C# sources of the repository: every
    /// table and view the code names, the columns it inserts and updates, every procedure it calls
    /// with the parameters it passes, and the columns its DataRow readers take from a procedure or
    /// a SELECT.
    /// </summary>
    public class SchemaTests
    {
        /// <summary>
        /// Static and Lazy, so the script is parsed and the sources are read once for all tests of
        /// the class.
        /// </summary>
        static readonly Lazy<Script> Db = new Lazy<Script>(() => new Script(Path.Combine(RepoRoot(), "db", "Bridetra.sql")));
        static readonly Lazy<List<CodeFile>> Code = new Lazy<List<CodeFile>>(() => CodeFile.LoadAll(RepoRoot()));

        /// <summary>
        /// An optional dbo schema and brackets are allowed; group 1 is the bare name, so
        /// "[dbo].[Ght_Menu]" gives Ght_Menu.
        /// </summary>
        const string Name = @"(?:\[?dbo\]?\s*\.\s*)?\[?([A-Za-z_]\w*)\]?";
        /// <summary>
        /// A keyword can be caught as the name, such as the INTO of "INSERT INTO", which is why
        /// Keywords is filtered out below.
        /// </summary>
        static readonly Regex TableRef = new Regex(@"\b(?:FROM|JOIN|INTO|UPDATE|INSERT)\s+" + Name);
        static readonly Regex InsertColumns = new Regex(@"\bINSERT\s+(?:INTO\s+)?" + Name + @"\s*\(([^)]*)\)");
        /// <summary>
        /// Only an UPDATE whose WHERE comes within 3000 characters of SET is found; its SET list is
        /// group 2.
        /// </summary>
        static readonly Regex UpdateColumns = new Regex(@"\bUPDATE\s+" + Name + @"\s+SET\s+(.{1,3000}?)\bWHERE\b", RegexOptions.Singleline);
        /// <summary>
        /// Group 2 is the whole rest of the text, which is searched for named arguments.
        /// </summary>
        static readonly Regex ExecCall = new Regex(@"\bEXEC(?:UTE)?\s+" + Name + @"(.*)", RegexOptions.Singleline);
        /// <summary>
        /// GetTimestamp("Table", "Column", ...) needs both a Timestamp column and the named column
        /// on that table.
        /// </summary>
        static readonly Regex Timestamp = new Regex(@"GetTimestamp\(\s*""(\w+)""\s*,\s*""(\w+)""");
        static readonly string[] Keywords = { "INTO", "SELECT", "SET", "TOP", "WHERE", "VALUES" };

        [Fact]
        public void Script_parses_without_errors()
        {
            var errors = Db.Value.Errors.Select(e => $"line {e.Line}: {e.Message}").ToList();
            // Seed rows with a value too many or too few fail only on the server.
            foreach (var insert in Db.Value.Inserts)
                if (insert.InsertSpecification.InsertSource is ValuesInsertSource values)
                    errors.AddRange(values.RowValues.Where(r => r.ColumnValues.Count != insert.InsertSpecification.Columns.Count)
                                          .Select(r => $"line {r.StartLine}: {r.ColumnValues.Count} values for {insert.InsertSpecification.Columns.Count} columns"));
            NoneMissing(errors);
        }

        [Fact]
        public void Every_table_and_column_the_code_names_exists()
        {
            var missing = new List<string>();
            foreach (CodeFile file in Code.Value)
            {
                foreach (var literal in file.Literals)
                {
                    foreach (Match m in TableRef.Matches(literal.Value))
                        if (!Keywords.Contains(m.Groups[1].Value) && !Db.Value.Tables.ContainsKey(m.Groups[1].Value))
                            missing.Add($"{file.Path}: table {m.Groups[1].Value}");
                    missing.AddRange(Db.Value.UnknownSelectedColumns(literal.Value).Select(c => $"{file.Path}: column {c} in \"{literal.Value.Trim()}\""));
                }

                // INSERT and UPDATE are matched on all literals joined, so a statement split over
                // literals that are not joined by + is still found.
                foreach (Match m in InsertColumns.Matches(file.Joined))
                    foreach (string column in m.Groups[2].Value.Split(','))
                        CheckColumn(file, m.Groups[1].Value, column.Trim().Trim('[', ']'), missing);
                foreach (Match m in UpdateColumns.Matches(file.Joined))
                    foreach (Match set in Regex.Matches(m.Groups[2].Value, @"(?:^|,)\s*\[?(\w+)\]?\s*="))
                        CheckColumn(file, m.Groups[1].Value, set.Groups[1].Value, missing);
                // GetTimestamp names are method arguments, so they are searched in the source text
                // and not in the SQL literals.
                foreach (Match m in Timestamp.Matches(file.Text))
                {
                    CheckColumn(file, m.Groups[1].Value, "Timestamp", missing);
                    CheckColumn(file, m.Groups[1].Value, m.Groups[2].Value, missing);
                }
            }
            NoneMissing(missing);
        }

        [Fact]
        public void Every_procedure_the_code_calls_exists_with_its_parameters()
        {
            var missing = new List<string>();
            foreach (CodeFile file in Code.Value)
                foreach (var literal in file.Literals)
                {
                    Match m = ExecCall.Match(literal.Value);
                    if (!m.Success)
                        continue;
                    string proc = m.Groups[1].Value;
                    if (!Db.Value.Procedures.TryGetValue(proc, out var parameters))
                    {
                        missing.Add($"{file.Path}: procedure {proc}");
                        continue;
                    }
                    // Only named arguments (@x =) count as passed. A positional argument is not
                    // seen, so a call made that way reports every parameter without a default.
                    var passed = Regex.Matches(m.Groups[2].Value, @"(@\w+)\s*=").Select(a => a.Groups[1].Value).ToList();
                    missing.AddRange(passed.Where(p => !parameters.ContainsKey(p)).Select(p => $"{file.Path}: {proc} has no parameter {p}"));
                    // A parameter is required only when it has no default; names are compared
                    // without case.
                    missing.AddRange(parameters.Where(p => !p.Value && !passed.Contains(p.Key, StringComparer.OrdinalIgnoreCase))
                                               .Select(p => $"{file.Path}: {proc} needs {p.Key}, which the call does not pass"));
                }
            NoneMissing(missing);
        }

        /// <summary>
        /// Follows each SQL text that returns rows (an EXEC or a SELECT) to the first DataRow reader
        /// the code builds after it, before the next such text, and checks every column that
        /// reader takes against the columns the procedure or the SELECT returns (by name or alias;
        /// a * returns every column of its tables).
        /// </summary>
        [Fact]
        public void Every_column_a_reader_takes_is_returned()
        {
            var readers = Readers();
            var missing = new List<string>();
            foreach (CodeFile file in Code.Value)
            {
                // Each EXEC or SELECT literal starts a region that ends at the next such literal
                // or at the end of the file.
                var sources = file.Literals.Where(l => Regex.IsMatch(l.Value, @"\b(EXEC|SELECT)\b")).ToList();
                for (int i = 0; i < sources.Count; i++)
                {
                    int end = i + 1 < sources.Count ? sources[i + 1].Position : file.Text.Length;
                    // A reader is a "new X(y)" with one plain argument whose class X has a DataRow
                    // constructor. Only the first one in the region counts.
                    Match reader = Regex.Matches(file.Text.Substring(sources[i].Position, end - sources[i].Position), @"\bnew\s+(\w+)\s*\(\s*\w+\s*\)")
                                        .FirstOrDefault(r => readers.ContainsKey(r.Groups[1].Value));
                    if (reader == null)
                        continue;

                    HashSet<string> returned;
                    Match exec = ExecCall.Match(sources[i].Value);
                    if (exec.Success)
                    {
                        // A procedure the script does not create is reported by the procedure
                        // test, not here.
                        if (!Db.Value.Outputs.TryGetValue(exec.Groups[1].Value, out returned))
                            continue;
                    }
                    else
                    {
                        returned = Db.Value.ReturnedBy(sources[i].Value);
                    }
                    var candidates = readers[reader.Groups[1].Value];
                    // A class can have several DataRow constructors. One whose columns are all
                    // returned is enough, and the message lists what the first one misses.
                    if (!candidates.Any(columns => columns.All(returned.Contains)))
                        missing.Add($"{file.Path}: {reader.Groups[1].Value} reads {string.Join(", ", candidates.First().Where(c => !returned.Contains(c)))} not returned by \"{sources[i].Value.Trim()}\"");
                }
            }
            NoneMissing(missing);
        }

        /// <summary>
        /// The start-up copies each seeded setting onto the PublicVariable property its Key_Command
        /// names, and the main windows bind each seeded menu row to the command its Key_Command
        /// names; a name that does not exist breaks the start-up loop or leaves the item dead. The
        /// category groups the code asks for by name must have rows.
        /// </summary>
        [Fact]
        public void Seed_rows_match_the_names_the_code_uses()
        {
            var missing = new List<string>();
            // A missing property gives null, which also fails the CanWrite check.
            foreach (string key in Db.Value.Seeded("Gtm_VariableList", "Key_Command").Where(k => k != ""))
                if (typeof(Bridetra.Resource.PublicVariable).GetProperty(key)?.CanWrite != true)
                    missing.Add("Gtm_VariableList: no PublicVariable property " + key);
            var groups = Db.Value.Seeded("Gdm_Phan_Loai", "Ma_Nhom_Phan_Loai").ToList();
            foreach (CodeFile file in Code.Value)
                foreach (Match m in Regex.Matches(file.Text, @"PhanLoaiModel\.Instance\.\w+\((?:[^;""]*,\s*)?""(\w+)""\s*\)"))
                    if (!groups.Contains(m.Groups[1].Value))
                        missing.Add($"{file.Path}: no Gdm_Phan_Loai row of group {m.Groups[1].Value}");
            // A setting the code reads and nothing assigns comes only from its seed row (e.g. the
            // mailbox domain every company address is built on).
            string code = string.Join("\n", Code.Value.Where(f => !f.Path.EndsWith("/PublicVariable.cs")).Select(f => f.Text));
            foreach (var prop in typeof(Bridetra.Resource.PublicVariable).GetProperties().Where(p => p.CanWrite && p.GetMethod.IsStatic && p.PropertyType == typeof(string)))
                if (prop.GetValue(null) == null && Regex.IsMatch(code, @"\b" + prop.Name + @"\b") && !Regex.IsMatch(code, @"\b" + prop.Name + @"\s*=[^=]")
                    && !Db.Value.Seeded("Gtm_VariableList", "Key_Command").Contains(prop.Name))
                    missing.Add("PublicVariable." + prop.Name + " is read, but nothing sets it and no setting row seeds it");
            // Both MainViewModel.cs and MainCrmViewModel.cs are searched for the menu commands.
            string mainWindows = string.Join("", Code.Value.Where(f => Regex.IsMatch(f.Path, @"ViewModel/Main(Crm)?ViewModel\.cs$")).Select(f => f.Text));
            foreach (string key in Db.Value.Seeded("Ght_Menu", "Key_Command").Where(k => k != ""))
                if (!Regex.IsMatch(mainWindows, @"\bICommand\s+" + key + @"\b"))
                    missing.Add("Ght_Menu: no main window command " + key);
            NoneMissing(missing);
        }

        static void NoneMissing(List<string> missing)
        {
            // The same miss can come from several literals of one file, so each is listed once.
            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing.Distinct()));
        }

        static void CheckColumn(CodeFile file, string table, string column, List<string> missing)
        {
            if (!Db.Value.Tables.TryGetValue(table, out var columns))
                missing.Add($"{file.Path}: table {table}");
            else if (!columns.Contains(column))
                missing.Add($"{file.Path}: column {table}.{column}");
        }

        /// <summary>Class name -> the columns each DataRow constructor of that name reads.</summary>
        static Dictionary<string, List<HashSet<string>>> Readers()
        {
            var readers = new Dictionary<string, List<HashSet<string>>>();
            foreach (CodeFile file in Code.Value)
                foreach (Match m in Regex.Matches(file.Text, @"public\s+(\w+)\s*\(\s*(?:System\.Data\.)?DataRow\s+(\w+)\s*\)"))
                {
                    // The method body is found by brace counting from the first { after the
                    // signature; close ends just past the matching }.
                    int open = file.Text.IndexOf('{', m.Index + m.Length), close = open, depth = 0;
                    do { depth += file.Text[close] == '{' ? 1 : file.Text[close] == '}' ? -1 : 0; close++; } while (depth > 0);
                    // Only reads written as row["Name"], with the constructor's own parameter
                    // name, are collected.
                    var columns = Regex.Matches(file.Text.Substring(open, close - open), @"\b" + m.Groups[2].Value + @"\s*\[\s*""(\w+)""\s*\]")
                                       .Select(c => c.Groups[1].Value);
                    if (!readers.TryGetValue(m.Groups[1].Value, out var list))
                        readers[m.Groups[1].Value] = list = new List<HashSet<string>>();
                    // SQL names are case-insensitive, so the column sets are too.
                    list.Add(new HashSet<string>(columns, StringComparer.OrdinalIgnoreCase));
                }
            return readers;
        }

        static string RepoRoot([CallerFilePath] string sourceFile = "")
        {
            // The build output folder is tried first; the source path given by CallerFilePath is
            // the fallback when the tests run outside the repository.
            foreach (string start in new[] { AppContext.BaseDirectory, sourceFile })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "Bridetra.sln")))
                        return dir.FullName;
            throw new DirectoryNotFoundException("Bridetra.sln not found above " + sourceFile);
        }

        /// <summary>The tables, views and procedures db/Bridetra.sql creates.</summary>
        sealed class Script : TSqlFragmentVisitor
        {
            public readonly IList<ParseError> Errors;
            /// <summary>Tables and views with their columns.</summary>
            public readonly Dictionary<string, HashSet<string>> Tables = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            /// <summary>Procedures: parameter name -> whether it has a default.</summary>
            public readonly Dictionary<string, Dictionary<string, bool>> Procedures = new Dictionary<string, Dictionary<string, bool>>(StringComparer.OrdinalIgnoreCase);
            /// <summary>Procedures: the names of the columns their SELECTs return.</summary>
            public readonly Dictionary<string, HashSet<string>> Outputs = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            readonly List<CreateViewStatement> views = new List<CreateViewStatement>();
            readonly List<CreateProcedureStatement> procedures = new List<CreateProcedureStatement>();
            public readonly List<InsertStatement> Inserts = new List<InsertStatement>();

            public Script(string path)
            {
                using (var reader = new StreamReader(path))
                    new TSql160Parser(true).Parse(reader, out Errors).Accept(this);
                // Views and procedures are resolved only after the whole script is visited, so a *
                // can expand a table that is created later in the script.
                foreach (var view in views)
                    Tables[view.SchemaObjectName.BaseIdentifier.Value] = ReturnedColumns(view.SelectStatement);
                foreach (var proc in procedures)
                {
                    string name = proc.ProcedureReference.Name.BaseIdentifier.Value;
                    // A parameter with a default value (p.Value not null) is optional.
                    Procedures[name] = proc.Parameters.ToDictionary(p => p.VariableName.Value, p => p.Value != null, StringComparer.OrdinalIgnoreCase);
                    Outputs[name] = ReturnedColumns(proc.StatementList);
                }
            }

            /// <summary>
            /// The columns a SELECT written in the code returns; when the text does not parse on its
            /// own (a WHERE added elsewhere), every column of the tables it names and its aliases.
            /// </summary>
            public HashSet<string> ReturnedBy(string sql)
            {
                // Format holes become a literal so the text can parse: "WHERE Id = {0}" turns into
                // "WHERE Id = 0".
                sql = Regex.Replace(sql, @"\{\d+\}", "0");
                TSqlFragment fragment = new TSql160Parser(true).Parse(new StringReader(sql), out IList<ParseError> errors);
                if (errors.Count == 0)
                    return ReturnedColumns(fragment);
                // The fallback is deliberately wide: every AS alias in the text plus all columns
                // of every table it names.
                var names = new HashSet<string>(Regex.Matches(sql, @"\bAS\s+\[?(\w+)", RegexOptions.IgnoreCase).Select(a => a.Groups[1].Value), StringComparer.OrdinalIgnoreCase);
                foreach (Match t in TableRef.Matches(sql))
                    if (Tables.TryGetValue(t.Groups[1].Value, out var columns))
                        names.UnionWith(columns);
                return names;
            }

            /// <summary>
            /// Columns a SELECT written in the code lists (plainly, by name) that no table of its
            /// FROM has and no alias of the text names.
            /// </summary>
            public IEnumerable<string> UnknownSelectedColumns(string sql)
            {
                if (!Regex.IsMatch(sql, @"\bSELECT\b"))
                    yield break;
                sql = Regex.Replace(sql, @"\{\d+\}", "0");
                TSqlFragment fragment = new TSql160Parser(true).Parse(new StringReader(sql), out IList<ParseError> errors);
                // Text that does not parse yields no column here.
                if (errors.Count > 0)
                    yield break;
                var known = new HashSet<string>(Regex.Matches(sql, @"\bAS\s+\[?(\w+)", RegexOptions.IgnoreCase).Select(a => a.Groups[1].Value), StringComparer.OrdinalIgnoreCase);
                var tables = new Collector<NamedTableReference>();
                fragment.Accept(tables);
                foreach (var table in tables.Found)
                    if (Tables.TryGetValue(table.SchemaObject.BaseIdentifier.Value, out var columns))
                        known.UnionWith(columns);
                    else
                        yield break;   // reported as a missing table
                var queries = new Collector<QuerySpecification>();
                fragment.Accept(queries);
                // Only queries with a FROM are checked, and only plain column references. For
                // a.Col, only Col is compared.
                foreach (QuerySpecification query in queries.Found.Where(q => q.FromClause != null))
                    foreach (var element in query.SelectElements.OfType<SelectScalarExpression>())
                        if (element.Expression is ColumnReferenceExpression column && column.MultiPartIdentifier != null
                            && !known.Contains(column.MultiPartIdentifier.Identifiers.Last().Value))
                            yield return column.MultiPartIdentifier.Identifiers.Last().Value;
            }

            /// <summary>The text values the script's INSERT ... VALUES rows give a column of a table.</summary>
            public IEnumerable<string> Seeded(string table, string column)
            {
                foreach (var insert in Inserts)
                {
                    var spec = insert.InsertSpecification;
                    int index = spec.Columns.ToList().FindIndex(c => c.MultiPartIdentifier.Identifiers.Last().Value.Equals(column, StringComparison.OrdinalIgnoreCase));
                    // The table name is compared with its case here, unlike the lookups in Tables.
                    if ((spec.Target as NamedTableReference)?.SchemaObject.BaseIdentifier.Value == table && index >= 0 && spec.InsertSource is ValuesInsertSource values)
                        foreach (var row in values.RowValues)
                            if (row.ColumnValues[index] is StringLiteral text)
                                yield return text.Value;
                }
            }

            /// <summary>
            /// Without a base call the visitor does not descend, so INSERTs inside a procedure body
            /// are not taken as seed rows.
            /// </summary>
            public override void ExplicitVisit(InsertStatement node) => Inserts.Add(node);

            public override void ExplicitVisit(CreateTableStatement node)
            {
                // A later CREATE TABLE of the same name replaces the columns of the earlier one.
                Tables[node.SchemaObjectName.BaseIdentifier.Value] = new HashSet<string>(node.Definition.ColumnDefinitions.Select(c => c.ColumnIdentifier.Value), StringComparer.OrdinalIgnoreCase);
            }

            public override void ExplicitVisit(CreateViewStatement node) => views.Add(node);
            public override void ExplicitVisit(CreateProcedureStatement node) => procedures.Add(node);

            /// <summary>The column names and aliases of every SELECT list in the fragment; a * stands for the columns of the tables it reads.</summary>
            HashSet<string> ReturnedColumns(TSqlFragment fragment)
            {
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var queries = new Collector<QuerySpecification>();
                fragment.Accept(queries);
                foreach (QuerySpecification query in queries.Found)
                    foreach (SelectElement element in query.SelectElements)
                    {
                        if (element is SelectScalarExpression scalar)
                        {
                            // An alias takes precedence over the column name it renames.
                            if (scalar.ColumnName != null)
                                names.Add(scalar.ColumnName.Value);
                            else if (scalar.Expression is ColumnReferenceExpression column && column.MultiPartIdentifier != null)
                                names.Add(column.MultiPartIdentifier.Identifiers.Last().Value);
                        }
                        else if (element is SelectStarExpression && query.FromClause != null)
                        {
                            var tables = new Collector<NamedTableReference>();
                            query.FromClause.Accept(tables);
                            foreach (var table in tables.Found)
                                if (Tables.TryGetValue(table.SchemaObject.BaseIdentifier.Value, out var columns))
                                    names.UnionWith(columns);
                        }
                    }
                return names;
            }
        }

        sealed class Collector<T> : TSqlFragmentVisitor where T : TSqlFragment
        {
            public readonly List<T> Found = new List<T>();
            /// <summary>
            /// Visit(TSqlFragment) runs for every node, so matches are collected at any depth,
            /// including subqueries.
            /// </summary>
            public override void Visit(TSqlFragment node)
            {
                if (node is T found)
                    Found.Add(found);
            }
        }

        /// <summary>A C# source file and its string literals (interpolation holes read as {0}).</summary>
        sealed class CodeFile
        {
            public string Path, Text, Joined;
            public List<(int Position, string Value)> Literals = new List<(int, string)>();

            public static List<CodeFile> LoadAll(string root)
            {
                // Relative paths with / let the "tests/", "bin" and "obj" filters and the later
                // EndsWith checks work on any OS.
                return Directory.GetFiles(root, "*.cs", SearchOption.AllDirectories)
                    .Select(p => System.IO.Path.GetRelativePath(root, p).Replace('\\', '/'))
                    .Where(p => !p.StartsWith("tests/") && !p.Split('/').Any(d => d == "bin" || d == "obj"))
                    .Select(p => new CodeFile(p, File.ReadAllText(System.IO.Path.Combine(root, p))))
                    .ToList();
            }

            CodeFile(string path, string text)
            {
                Path = path;
                Text = text;
                int end = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    // Comments are skipped so SQL written in them is not read. An unclosed comment
                    // runs to the end of the text.
                    if (text[i] == '/' && i + 1 < text.Length && (text[i + 1] == '/' || text[i + 1] == '*'))
                        i = text[i + 1] == '/' ? EndOf(text.IndexOf('\n', i)) : EndOf(text.IndexOf("*/", i + 2)) + 1;
                    else if (text[i] == '\'')
                        i = EndOf(text.IndexOf('\'', i + (text[i + 1] == '\\' ? 3 : 2)));
                    else if (text[i] == '"')
                    {
                        int start = i;
                        string value = ReadString(ref i);
                        // Literals joined by + make one SQL text.
                        if (Literals.Count > 0 && Regex.IsMatch(text.Substring(end, start - end), @"^""?\s*\+\s*[@$]*$"))
                            Literals[Literals.Count - 1] = (Literals[Literals.Count - 1].Position, Literals[Literals.Count - 1].Value + value);
                        else
                            Literals.Add((start, value));
                        end = i;
                    }
                }
                Joined = string.Join(" ", Literals.Select(l => l.Value));
            }

            int EndOf(int index) => index < 0 ? Text.Length : index;

            /// <summary>Reads the literal whose opening quote is at i and leaves i on its closing quote.</summary>
            string ReadString(ref int i)
            {
                // Up to two characters before the quote give the prefix, so @$ and $@ are both
                // read as verbatim and interpolated.
                string prefix = Text.Substring(Math.Max(0, i - 2), Math.Min(2, i));
                bool verbatim = prefix.EndsWith("@") || prefix == "@$", interpolated = prefix.EndsWith("$") || prefix == "$@";
                var value = new StringBuilder();
                for (i++; i < Text.Length; i++)
                {
                    char c = Text[i];
                    if (c == '"' && verbatim && i + 1 < Text.Length && Text[i + 1] == '"') { value.Append('"'); i++; }
                    else if (c == '"') break;
                    else if (c == '\\' && !verbatim) { value.Append(Text[i + 1]); i++; }
                    else if (c == '{' && interpolated && Text[i + 1] == '{') { value.Append('{'); i++; }
                    else if (c == '{' && interpolated)
                    {
                        // The hole is skipped up to its matching brace, stepping over nested
                        // braces and strings inside it.
                        for (int depth = 0; i < Text.Length; i++)
                        {
                            if (Text[i] == '"') ReadString(ref i);
                            else if (Text[i] == '{') depth++;
                            else if (Text[i] == '}' && --depth == 0) break;
                        }
                        // Every hole reads as {0}, which ReturnedBy and UnknownSelectedColumns
                        // turn into 0 before parsing.
                        value.Append("{0}");
                    }
                    else value.Append(c);
                }
                return value.ToString();
            }
        }
    }
}
