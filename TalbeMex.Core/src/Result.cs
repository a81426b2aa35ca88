/*
 * Models an operation's outcome: a success flag, an Error with code and message on failure, and in
 * Result<T> a Value on success; the static factories set these together.
 */
using System.Diagnostics.CodeAnalysis;

namespace TalbeMex.Core;

public sealed record Error(string Code, string Message);

public class Result
{
	/// <summary>
	/// Lets nullable analysis treat Error as non-null once IsSuccess is false.
	/// </summary>
	[MemberNotNullWhen(false, nameof(Error))]
	public bool IsSuccess { get; protected init; }

	public Error? Error { get; protected init; }

	public static Result Ok() => new() { IsSuccess = true };

	public static Result Fail(string code, string message) => new() { IsSuccess = false, Error = new(code, message) };

	public static Result Fail(Error error) => new() { IsSuccess = false, Error = error };
}

public sealed class Result<T> : Result
{
	public T? Value { get; private init; }

	public static Result<T> Ok(T value) => new() { IsSuccess = true, Value = value };

	/// <summary>
	/// Hides the base Fail so calls through Result&lt;T&gt; return the typed result.
	/// </summary>
	public new static Result<T> Fail(string code, string message) => new() { IsSuccess = false, Error = new(code, message) };

	public new static Result<T> Fail(Error error) => new() { IsSuccess = false, Error = error };
}
