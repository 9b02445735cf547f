/*
 * Returns the first attribute of type T declared on a class, or null when there is none.
 */
using System;
using System.Reflection;

using UnityEngine;

using Melmera.Internal;

namespace Melmera
{
	public static class ObjectExtensions
	{
		public static T GetClassAttribute<T>(this Type classType, bool inherited = false) where T:Attribute
		{
			object[] attr = classType.GetCustomAttributes(typeof(T), inherited);
			
			if(attr == null || attr.Length == 0) return null;
			else return (T)attr[0];
		}
	}
}
