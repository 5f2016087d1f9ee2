/*
 * Property attribute that carries a System.Type for a serialized field.
 */
using UnityEngine;

public class TypeHint : PropertyAttribute {
	public System.Type Type;
	public TypeHint(System.Type type){
		Type = type;
	}
}
