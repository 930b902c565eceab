/*
 * Transaction modes, numbered so that the values rise from no transaction up through the stricter
 * isolation levels.
 */
using System;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
    public enum TransactionType
    {
        NoTransactionNoConnection = 10,
        NoTransactionSharedConnection = 20,
        ReadUncommitted = 30,
        ReadCommitted = 40,
        RepeatableRead = 50,
        Serializable = 60
    }
}
