/*
 * Base class for view models that raises PropertyChanged with the property name read from a lambda
 * such as () => Name.
 */
using System;

using System.ComponentModel;

using System.Linq.Expressions;

namespace ConferenceSchedule.ViewModel
{
	public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged<T>(Expression<Func<T>> property)
		{
			// The lambda body must be a plain member access, or this cast throws.
			var args = new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name);
			PropertyChanged?.Invoke(this, args);
		}
	}
}
