/*
 * Pairs a key with a StringBuilder that accumulates text; converting the record to a string yields
 * only the accumulated text, without the key.
 */
using System.Text;
namespace Shared
{
	public sealed record CacheTemporaryItem(string Key, StringBuilder Accumulator)
	{
		public string Key { get; init; } = Key;
		public StringBuilder Accumulator { get; init; } = Accumulator;

		// Allow direct assignment to string
		public static implicit operator string(CacheTemporaryItem item)
		{
			return item.ToString();
		}

		public override string ToString()
		{
			return Accumulator.ToString();
		}

		// Implement the actual printing logic
		private bool PrintMembers(StringBuilder builder)
		{
			// Throws InsufficientExecutionStackException when the stack is nearly exhausted,
			// rather than letting it overflow.
			System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
			builder.Append($"Key = {Key}, Accumulator = {Accumulator}");
			return true;
		}
	}
}
