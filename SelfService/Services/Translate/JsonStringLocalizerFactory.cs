using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;

namespace SelfService.Services.Translate;

/// <summary>
/// Localizers reading the texts from Resources/{culture}.json: one object per component, named
/// after the component's class, mapping each key to its text. A key without a text shows as is.
/// </summary>
public class JsonStringLocalizerFactory : IStringLocalizerFactory
{
    private readonly string _resourcesPath;

    public JsonStringLocalizerFactory(IOptions<LocalizationOptions> options)
    {
        _resourcesPath = Path.Combine(AppContext.BaseDirectory, options.Value.ResourcesPath);
    }

    public IStringLocalizer Create(Type resourceSource) => new JsonStringLocalizer(_resourcesPath, resourceSource.Name);

    public IStringLocalizer Create(string baseName, string location) => new JsonStringLocalizer(_resourcesPath, baseName.Split('.').Last());
}

public class JsonStringLocalizer : IStringLocalizer
{
    private static readonly Dictionary<string, JObject> Files = new();
    private readonly string _resourcesPath;
    private readonly string _section;

    public JsonStringLocalizer(string resourcesPath, string section)
    {
        _resourcesPath = resourcesPath;
        _section = section;
    }

    public LocalizedString this[string name]
    {
        get
        {
            var value = Texts()?[name]?.ToString();
            return new LocalizedString(name, value ?? name, value == null);
        }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            var text = this[name];
            return new LocalizedString(name, string.Format(System.Globalization.CultureInfo.CurrentCulture, text.Value, arguments), text.ResourceNotFound);
        }
    }

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) =>
        Texts()?.Properties().Select(p => new LocalizedString(p.Name, p.Value.ToString())) ?? Enumerable.Empty<LocalizedString>();

    /// <summary>
    /// The texts of this component in the current UI culture; each culture's file is read once.
    /// </summary>
    private JObject? Texts()
    {
        var file = Path.Combine(_resourcesPath, System.Globalization.CultureInfo.CurrentUICulture.Name + ".json");
        lock (Files)
        {
            if (!Files.TryGetValue(file, out var texts))
            {
                texts = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
                Files[file] = texts;
            }
            return texts[_section] as JObject;
        }
    }
}
