/*
 * Wraps named blackboard variables in typed handles for scripts that derive from this component.
 * DynamicVariable<T> reads and writes Owner.DynamicBlackboard and adds a variable of type T on the
 * first write. StaticVariable<T> works on Owner.StaticBlackboard and only touches variables that
 * are already there. Both cache the Variable once they find it, so later reads skip the dictionary
 * lookup, and both convert implicitly to T by reading Value.
 */
using RoslynCSharp;
using UnityEngine;
using UnityEngine.Events;

using NodeCanvas.Framework;

public class BaseExternalScript : MonoBehaviour
{
    // Dynamic variables are used in external scripts to automatically set up variables in a new blackboard
    public class DynamicVariableBase
    {
        /// <summary>
        /// The constructor does not set this: the ExternalScript hosting the script sets it before
        /// the script runs, as Value dereferences it.
        /// </summary>
        public ExternalScript Owner;
    }

    // Generic type to pass to this base class
    protected class DynamicVariable<T> : DynamicVariableBase
    {
        // The name of the variable we want to link to
        private string variableName;

        // The variable from the blackboard. Note that it's stored locally here to avoid constant lookups
        private Variable _value;

        // Constructor to set up the variable name
        public DynamicVariable(string varName)
        {
            variableName = varName;
        }

        // Access the value of the owner's blackboard (or create it if it doesn't exist)
        public T Value
        {
            // Until the variable exists, reads return default(T), such as 0 for int, and cache
            // nothing. The lookup therefore repeats on every read until a write adds the variable.
            get
            {
                // If we don't have a link to the variable, and it's in the blackboard
                if (_value == null && Owner.DynamicBlackboard.variables.ContainsKey(variableName))
                    _value = Owner.DynamicBlackboard.variables[variableName];

                // Return the current value in the blackboard
                if (_value != null)
                    return (T)_value.value;
                else
                    return default(T);
            }

            // Writes go by name through SetValue, not through the cached Variable, so a first
            // write works even if the getter has never linked anything.
            set
            {
                // If the variable doesn't exist at all, create it
                if (!Owner.DynamicBlackboard.variables.ContainsKey(variableName))
                    Owner.DynamicBlackboard.AddVariable(variableName, typeof(T));

                // Set the value
                Owner.DynamicBlackboard.SetValue(variableName, value);
            }
        }

        // Implicit operator used
        public static implicit operator T(DynamicVariable<T> v)
        {
            // Lets a handle stand in directly where a T is expected, such as in arithmetic; each
            // conversion runs the getter.
            return v.Value;
        }
    }

    // Static variables are used in external scripts to store variables across multiple external scripts
    public class StaticVariableBase
    {
        /// <summary>
        /// Same rule as the dynamic handle: Owner must be assigned before Value is read or written.
        /// </summary>
        public ExternalScript Owner;
    }

    // Generic type to pass to this base class
    protected class StaticVariable<T> : StaticVariableBase
    {
        // The name of the variable we want to link to
        private string variableName;

        // The variable from the blackboard. Note that it's stored locally here to avoid constant lookups
        private Variable _value;

        // Constructor to set up the variable name
        public StaticVariable(string varName)
        {
            variableName = varName;
        }

        // Access the value of the owner's blackboard
        public T Value
        {
            // Returns default(T) for as long as no variable of this name exists in the shared
            // blackboard.
            get
            {
                // Check the variable
                CheckVariable();

                // Return the current value in the blackboard
                if (_value != null)
                    return (T)_value.value;
                else
                    return default(T);
            }

            // Unlike the dynamic handle, a write to a missing name is dropped without creating the
            // variable.
            set
            {
                // Check the variable
                CheckVariable();

                // Set the value of the variable if we have one
                if (_value != null)
                    _value.value = value;
            }
        }

        // Check the variable
        private void CheckVariable()
        {
            // If we don't have a link to the variable, and it's in the blackboard
            if (_value == null && Owner.StaticBlackboard.variables.ContainsKey(variableName))
                _value = Owner.StaticBlackboard.variables[variableName];
        }

        // Implicit operator used
        public static implicit operator T(StaticVariable<T> v)
        {
            // Goes through the getter, so a shared variable that does not exist converts to
            // default(T).
            return v.Value;
        }
    }
}
