

/*
 * Immutable record that pairs a sort value with a label key.
 */
namespace SollaTro.App.ViewModels.Main.Machine;
public sealed record MachineOrderByOption(string Value, string LabelKey);
