using System;
using System.Collections.Generic;
using Rules;

namespace Audio
{
	/// <summary>
	/// A running change to some sounds, made from a SoundAlter record whose type names the subclass.
	/// Subclasses carry [Type], have a public parameterless constructor and act on their targets in Update.
	/// AudioManager pools the instances by type and reuses them.
	/// </summary>
	public abstract class SoundAlterInstance
	{
		[AttributeUsage(AttributeTargets.Class, Inherited = false)]
		public class TypeAttribute : Attribute
		{
		}

		public static ClassList<TypeAttribute> SoundAlterTypes = new ClassList<TypeAttribute>();

		private SoundAlter m_definition;
		protected List<AudioObject> m_targets = new List<AudioObject>();

		public SoundAlter Definition
		{
			get { return m_definition; }
		}

		public void ReuseInstance(SoundAlter definition)
		{
			m_definition = definition;
		}

		public virtual void ResetInstance()
		{
			m_targets.Clear();
		}

		public virtual void Start()
		{
		}

		public virtual void Stop()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void AddTarget(AudioObject target)
		{
			if (!m_targets.Contains(target))
			{
				m_targets.Add(target);
			}
		}

		public virtual void RemoveTarget(AudioObject target)
		{
			m_targets.Remove(target);
		}
	}
}
