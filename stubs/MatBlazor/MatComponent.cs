// A stand-in for MatBlazor (not served): the base of its components and AddMatBlazor.
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace MatBlazor;

public abstract class MatComponent : ComponentBase
{
    [Parameter] public string Class { get; set; }
    [Parameter] public string Style { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

    protected string Classes(string baseClass, params (string name, bool on)[] mods) =>
        string.Join(" ", new[] { baseClass }.Concat(mods.Where(m => m.on).Select(m => m.name)).Append(Class).Where(c => !string.IsNullOrEmpty(c)));
}

/// <summary>Base of the input components: a value with two-way binding.</summary>
public abstract class MatInput<TValue> : MatComponent
{
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public System.Linq.Expressions.Expression<Func<TValue>> ValueExpression { get; set; }
    [Parameter] public string Label { get; set; }
    [Parameter] public bool Outlined { get; set; }
    [Parameter] public bool FullWidth { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public bool Required { get; set; }
    [Parameter] public bool ReadOnly { get; set; }

    protected string CurrentValueAsString => BindConverter.FormatValue(Value)?.ToString();

    protected async Task SetValue(object text)
    {
        if (BindConverter.TryConvertTo<TValue>(text?.ToString(), System.Globalization.CultureInfo.CurrentCulture, out var value))
        {
            Value = value;
            await ValueChanged.InvokeAsync(value);
        }
    }
}

public static class MatBlazorExtensions
{
    /// <summary>
    /// Registers nothing in this stub, whereas MatBlazor's AddMatBlazor registers the services its
    /// components use.
    /// </summary>
    public static void AddMatBlazor(this IServiceCollection services)
    {
    }
}
