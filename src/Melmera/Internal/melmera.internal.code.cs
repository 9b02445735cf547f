/*
 * Builds the log prefix other classes put before their messages: the class name, colored in the
 * editor from its MelmeraClass attribute, then wrapped in the chosen brackets.
 */
using System;
using UnityEngine;

namespace Melmera.Internal
{
	public static class ObjectExtensions
	{
		public static string GetObjectClassLogPrefix(this object obj, EnclosingType enclosing = EnclosingType.Brackets) {
			return GetClassLogPrefix(obj.GetType(), enclosing);
		}
		
		public static string GetClassLogPrefix(this Type classType, EnclosingType enclosing = EnclosingType.Brackets) {
			string prefix = classType.Name;
			
			// Rich-text color is added only in the editor; Hidden classes and classes without the
			// attribute stay uncolored, which also keeps defaultLogColor from throwing for Hidden.
			if(Application.isEditor) {
				MelmeraClass cDesc = Melmera.ObjectExtensions.GetClassAttribute<MelmeraClass>(classType);
				if(cDesc != null && cDesc.type != GeneralClassType.Hidden) {
					prefix = "<color=#"+(cDesc.customColor == null?cDesc.defaultLogColor.ToHex():cDesc.customColor.Value.ToHex())+">"+prefix+"</color>";
				}
			}
			
			// Values without a case, such as None, which GameTimer passes, leave the name
			// unwrapped; outside the editor Brackets gives "[GameTimer]".
			switch(enclosing)
			{
			case EnclosingType.Brackets : 
				prefix = "["+prefix+"]";
				break;
			case EnclosingType.Parentheses : 
				prefix = "("+prefix+")";
				break;
			case EnclosingType.Braces : 
				prefix = "{"+prefix+"}";
				break;
			case EnclosingType.AngleBrackets : 
				prefix = "<"+prefix+">";
				break;
			}
			
			return prefix;
		}
	}
	
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class MelmeraClass : Attribute
	{
		public readonly GeneralClassType type;
		private Color32? m_customColor;
		
		public MelmeraClass(GeneralClassType type) {
			this.type = type;
		}
		
		public Color32? customColor { 
			get { return m_customColor; }
		}
		
		/// <summary>
		/// Picks the log color by class category; any category without a case throws
		/// InvalidOperationException.
		/// </summary>
		public Color32 defaultLogColor { 
			get {
				byte r = 0,
				g = 0,
				b = 0;
				
				switch(type)
				{	
				case GeneralClassType.StaticController :
				case GeneralClassType.InstantiatedController :
					b = 34;
					g = 205;
					r = 255;
					break;
				case GeneralClassType.StaticManager :
				case GeneralClassType.InstantiatedManager :
					b = 79;
					g = 199;
					r = 128;
					break;
				case GeneralClassType.Interface :
					b = 255;
					g = 215;
					r = 184;
					break;
				case GeneralClassType.Abstract :
				case GeneralClassType.Internal :
					b = 255;
					g = 130;
					r = 160;
					break;
				default :
					throw new InvalidOperationException();
				}
				
				return new Color32(r, g, b, 255);
			}
		}
	}
}
