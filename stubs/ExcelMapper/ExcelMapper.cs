// Stand-in for the ExcelMapper library, which NuGet does not serve here. It holds only the members
// that this project calls: each keeps what it is given. It reads no spreadsheet.
using System.Linq.Expressions;
using System.Reflection;

namespace ExcelMapper;

/// <summary>
/// Names the spreadsheet column that a property is read from.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class ExcelColumnNameAttribute : Attribute
{
    public string Name { get; }

    public ExcelColumnNameAttribute(string name)
    {
        Name = name;
    }
}

/// <summary>
/// A list of property mappings for the rows of type T.
/// </summary>
public class ExcelClassMap<T>
{
    public List<MemberMap> Mappings { get; } = new();

    protected MemberMap Map<TProperty>(Expression<Func<T, TProperty>> expression)
    {
        var map = new MemberMap(((MemberExpression)expression.Body).Member);
        Mappings.Add(map);
        return map;
    }
}

/// <summary>
/// How one property is read: its column, the values taken for an empty or an unreadable cell, and
/// the formats that a date cell may have.
/// </summary>
public class MemberMap
{
    public MemberInfo Member { get; }
    public string? ColumnName { get; private set; }
    public object? EmptyFallback { get; private set; }
    public object? InvalidFallback { get; private set; }
    public string[] DateFormats { get; private set; } = Array.Empty<string>();

    public MemberMap(MemberInfo member)
    {
        Member = member;
    }

    public MemberMap WithColumnName(string columnName)
    {
        ColumnName = columnName;
        return this;
    }

    public MemberMap WithEmptyFallback(object? value)
    {
        EmptyFallback = value;
        return this;
    }

    public MemberMap WithInvalidFallback(object? value)
    {
        InvalidFallback = value;
        return this;
    }

    public MemberMap WithDateFormats(params string[] formats)
    {
        DateFormats = formats;
        return this;
    }
}
