// Stand-in for the SimpleSQL plugin (Unity asset): marks the property that is a table's primary key.
using System;

namespace SimpleSQL
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }
}
