namespace TalbeMex.Core;

/// <summary>
/// One mapped column and the entity property it holds.
/// </summary>
public sealed record DbColumn(string Column, string Property);
