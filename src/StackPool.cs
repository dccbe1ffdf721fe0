using System.Collections.Generic;

namespace BelnoTor
{
	/// <summary>
	/// Reusable stacks; a returned stack is cleared and handed out again by a later Get.
	/// </summary>
	public static class StackPool<T>
	{
		private static readonly ObjectPool<Stack<T>> _pool = new ObjectPool<Stack<T>>(() => new Stack<T>(), stack => stack.Clear());

		public static Stack<T> Get()
		{
			return _pool.Get();
		}

		public static void Return(Stack<T> stack)
		{
			_pool.Return(stack);
		}
	}
}
