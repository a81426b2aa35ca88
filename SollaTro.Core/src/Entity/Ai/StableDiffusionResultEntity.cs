/*
 * Holds an optional list of image strings, an untyped parameters object and an optional info
 * string.
 */
namespace SollaTro.Core.Entity.Ai;

public class StableDiffusionResultEntity
{
    public List<string>? images { get; set; }
    public object? parameters { get; set; }
    public string? info { get; set; }
}
