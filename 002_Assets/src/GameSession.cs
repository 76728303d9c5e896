/*
 * Exposes one process-wide session identifier as a read-only static Guid.
 */
using System;


public static class GameSession
{
    static Guid _id;

    public static Guid Id { get { return _id; } }
}
