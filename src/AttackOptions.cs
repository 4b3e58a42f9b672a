/*
 * Option bag for a single attack, of which only one instance may exist: the static flag makes a
 * second construction throw, so AttackManager's static instance is reused.
 */
using System;
using System.Collections.Generic;

public class AttackOptions
{
    private static bool optionsCreated;

    Dictionary<AttackOption, object> savedOptions;

    public AttackOptions()
    {
        if (optionsCreated)
            throw new Exception("Shouldn't create AttackOptions - use AttackManager");

        Clear();

        optionsCreated = true;
    }

    public object this[AttackOption option]
    {
        set
        {
            savedOptions[option] = value;
        }
    }

    public void Clear()
    {
        savedOptions = new Dictionary<AttackOption, object>();
    }

    public T TryGet<T>(AttackOption option, T defaultValue, bool exceptionOnInvalidType = true)
    {
        object val;

        if (savedOptions.TryGetValue(option, out val))
        {
            if (val is T)
                return (T)val;

            if (exceptionOnInvalidType)
                throw new Exception("Trying to get AttackOption, but reqested type is invalid: " + option);
            // A wrong type with exceptions turned off returns default(T), not defaultValue, so a
            // stored 5 read as float gives 0.
            return default(T);
        }

        return defaultValue;
    }
}
