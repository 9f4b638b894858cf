using System.Collections.Generic;

namespace Rules
{
	/// <summary>
	/// Recycles objects made by a creator: Destroy clears an object and keeps it for the next Create.
	/// </summary>
	public class ObjectPoolManager<T> where T : IClearable
	{
		private IObjectCreator<T> m_creator;
		private Stack<T> m_free = new Stack<T>();

		public ObjectPoolManager(IObjectCreator<T> creator, int preallocate)
		{
			m_creator = creator;
			for (int i = 0; i < preallocate; ++i)
			{
				m_free.Push(creator.Create());
			}
		}

		public T Create()
		{
			if (m_free.Count > 0)
			{
				return m_free.Pop();
			}
			return m_creator.Create();
		}

		public void Destroy(T obj)
		{
			obj.Clear();
			m_free.Push(obj);
		}
	}
}
