/*
 * States of a table, numbered from 1, so zero matches none.
 */
namespace ComandaApp.Domain.Enums;

public enum TableStatus
{
    Available = 1,
    Busy = 2,
    Blocked = 3,
    Reserved = 4,
    Cleaning = 5
}
