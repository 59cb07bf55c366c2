// Stands in for the Heavy-Duty Inspector plug-in: its inspector attributes (inert without an editor)
// and its Keyword data class.
using System;
using UnityEngine;

namespace HeavyDutyInspector
{
    public enum CommentType
    {
        None
    }

    public class CommentAttribute : PropertyAttribute
    {
        public CommentAttribute(string comment, CommentType messageType = CommentType.None)
        {
        }
    }

    public class ReorderableListAttribute : PropertyAttribute
    {
        public ReorderableListAttribute(bool useDefaultComponentDrawer = false)
        {
        }
    }

    public class HideConditionalAttribute : PropertyAttribute
    {
        public HideConditionalAttribute(string conditionVariableName, params int[] enumValues)
        {
        }
    }

    [Serializable]
    public class Keyword
    {
        [SerializeField]
        protected string _key;

        public Keyword()
        {
        }

        public Keyword(string key)
        {
            _key = key;
        }
    }
}
