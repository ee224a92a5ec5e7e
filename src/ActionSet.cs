/*
 * Bundles a finish callback, a string-and-two-ints progress callback and three zero-initialized
 * counters.
 */
using System;
using System.Runtime.CompilerServices;

internal class ActionSet {
    public Action finishEvent;
    public Action<string, int, int> progressEvent;
    public int count = 0;
    public int progressCnt = 0;
    public int allCnt = 0;
}
