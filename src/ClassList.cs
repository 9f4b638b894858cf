/*
 * Finds every type in the executing assembly that carries attribute T, and indexes each one by its
 * short class name and by its public parameterless constructor. Each public getter first calls
 * SetupIfNeeded, which builds all three indexes once, on first use. Later calls return the same
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class ClassListAttribute : System.Attribute
{
	public ClassListAttribute()
	{

	}
}

public class ClassList<T> where T : System.Attribute {
	private Dictionary<Type, ConstructorInfo> m_constructorByType = new Dictionary<Type, ConstructorInfo>();
	private List<string> m_typeNameList = new List<string>();
	
	private IEnumerable<Type> m_typeList;
	private Dictionary<string, Type> m_typesByName;
	private bool m_initialized = false;
	
	public ClassList()
	{
		
	}
	
	public List<string> GetTypeNameList()
	{
		SetupIfNeeded();
		return m_typeNameList;
	}
	
	public IEnumerable<Type> GetTypeList()
	{
		SetupIfNeeded();
		return m_typeList;
	}
	
	public Dictionary<string, Type> GetTypesByName()
	{
		SetupIfNeeded();
		return m_typesByName;
	}
	
	public Dictionary<Type, ConstructorInfo> GetConstructorByTypes()
	{
		SetupIfNeeded();
		return m_constructorByType;
	}	

	public ConstructorInfo GetConstructor(string className)
	{
		SetupIfNeeded();
		// Throws KeyNotFoundException when no scanned type has this short name.
		return m_constructorByType[m_typesByName[className]];
	}

	private void SetupIfNeeded()
	{
		if (!m_initialized)
		{
			m_initialized = true;
			m_typeList = GetClassTypesWithAttribute();
			m_typeNameList = new List<string>();
			m_constructorByType = new Dictionary<Type, ConstructorInfo>();
			m_typesByName = new Dictionary<string, Type>();
			
			foreach (Type t in m_typeList)
			{
				// The short name is the text after the last dot, so "Game.Enemies.Slime" becomes
				// "Slime". Two types with the same short name in different namespaces make the Add
				// calls below throw.
				string[] splitParts = t.ToString().Split(new char[] { '.' });
				string className = splitParts[splitParts.Length - 1];
				
				m_typeNameList.Add(className);
	            // Holds null for a type without a public parameterless constructor.
	            m_constructorByType.Add(t, t.GetConstructor(Type.EmptyTypes));
				m_typesByName.Add(className, t);
			}
		}
	}	

	public static IEnumerable<Type> GetClassTypesWithAttribute()
	{
		Assembly asm = Assembly.GetExecutingAssembly();
		foreach( Type t in asm.GetTypes() )
		{
			if ( t.GetCustomAttributes( typeof(T), true ).Length > 0 )
			{
				yield return t;
			}
		}
	}
}
