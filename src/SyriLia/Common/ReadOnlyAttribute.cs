/*
 * Field-only PropertyAttribute with no data or behaviour of its own, serving as a marker.
 */
using System;
using UnityEngine;

namespace SyriLia.Common
{
    /// <summary>
    /// 在Inspector面板里只读的Attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : PropertyAttribute
    {
        public ReadOnlyAttribute()
        {
            
        }
    }
}
