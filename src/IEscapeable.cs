/*
 * Declares one settable Action, OnEscape, for implementing types to hold a callback.
 */
using System;

public interface IEscapeable
{
    Action OnEscape { get; set; }
}
