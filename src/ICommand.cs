using UnityEngine;
using System;
using UniRx;

	#region cubic.uiwidgets.Commands

	/// <summary>
	/// All command pattern actions inherit from this. They can be executed with a single method Execute(object parameter)
	/// </summary>
    [Obsolete("Due to AOT issues this has been deprecated.")]
	public interface ICommand : ISubject<Unit>, ISubject<Unit, Unit>, UniRx.IObserver<Unit>, UniRx.IObservable<Unit> {

    /// <summary>
    /// Occurs when the command has executed.
    /// </summary>
	event CommandEvent OnCommandExecuted;

	/// <summary>
	/// Occurs when the command is executing.
	/// </summary>
	event CommandEvent OnCommandExecuting;

	/// <summary>
	/// Executes the command.
	/// </summary>
	/// <param name="parameter">Parameter.</param>
	 void Execute (object parameter);

	/// <summary>
    /// Determines whether this instance can execute the specified data.
	/// </summary>
	/// <param name="parameter">Data.</param>
	 bool CanExecute (object parameter);
    }

    /// <summary>
    /// Marked obsolete, so any use of these interfaces raises a compiler warning.
    /// </summary>
    [Obsolete("Due to AOT issues this has been deprecated.")]
    public interface IParameterCommand : ICommand, ISubject<Unit>, ISubject<Unit, Unit>, UniRx.IObserver<Unit>, UniRx.IObservable<Unit>
	{
		/// <summary>
		/// Untyped parameter shared by all parameterized commands.
		/// </summary>
		object Parameter { get; set; }
    }

    [Obsolete("Due to AOT issues this has been deprecated.")]
	public interface ICommandWith<T> : IParameterCommand, ICommand, ISubject<Unit>, ISubject<Unit, Unit>, UniRx.IObserver<Unit>, UniRx.IObservable<Unit>
	{
		/// <summary>
		/// This hides IParameterCommand.Parameter, so an implementer must also implement the
		/// object-typed property explicitly.
		/// </summary>
		T Parameter { get; set; }

		/// <summary>
		/// Typed overloads sit beside Execute(object) and CanExecute(object), and both versions
		/// have to be implemented.
		/// </summary>
		void Execute (T parameter);

		bool CanExecute (T parameter);
	}

	#endregion
