/*
 * Attribute taking a delegate type that it does not store, so it only marks methods. Unity's AOT
 * build recognizes it by name on methods called back from native code.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type) { }
}
