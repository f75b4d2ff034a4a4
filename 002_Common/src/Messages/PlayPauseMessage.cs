/*
 * Immutable record whose only payload is the boolean NewState, carried as a play/pause message.
 */
namespace Common.Messages;

public sealed record PlayPauseMessage(bool NewState);
