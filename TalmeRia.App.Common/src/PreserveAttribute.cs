/*
 * Attribute with two flag fields and no logic; the JSON models here set AllMembers on it.
 */
using System;
 
namespace TalmeRia.App.Common
{
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
