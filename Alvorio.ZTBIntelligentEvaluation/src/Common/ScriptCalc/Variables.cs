/*
 * Stores script values by name: variable holds a lowercased name, a value and its type, and
 * Variables keys them in a hashtable by that name.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Alvorio.ZTBIntelligentEvaluation.Common.ScriptCalc
{
    public class variable
    {
        private string name;
        private object val;
        private Type type;
        public variable()
        {
            name = "";
        }
        public variable(string name, object val)
        {
            this.name = "";
            this.name = name.ToLower();
            this.val = val;
            // A null value leaves Type null until it is set through the property.
            if (val != null) type = val.GetType();
        }
        public string Name
        {
            get { return name; }
        }
        public object Val
        {
            get { return val; }
            set { val = value; }
        }
        public Type Type
        {
            get { return type; }
            set { type = value; }
        }
    }

    public class Variables : Hashtable
    {
        public variable this[string name]
        {
            // Keys are not lowercased here, so callers must pass lowercase names; a missing name
            // yields null.
            get
            {
                return (variable)base[name];
            }
            set
            {
                base[name] = value;
            }
        }
        public void Add(variable var)
        {
            // Hashtable.Add throws on a duplicate name.
            this.Add(var.Name.ToLower(), var);
        }
        public void Remove(string name)
        {
            base.Remove(name);
        }

    }
}
