using System;
using System.Collections;

namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// Maintains a collection of <see cref="SMSMessage"/> objects.
	/// </summary>
	[Serializable]
	public class SMSMessageCollection : CollectionBase
	{
		/// <summary>
		/// Returns the <see cref="SMSMessage">SMSMessage</see> at 
		/// the specified index.
		/// </summary>
		public SMSMessage this[int index]
		{
			get
			{
				// Null entries pass validation, so this can return null.
				return((SMSMessage) List[index]);
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Adds an <see cref="SMSMessage">SMSMessage</see> to the end of this
		/// <see cref="SMSMessageCollection">collection</see>.
		/// </summary>
		/// <param name="value">The <see cref="SMSMessage">SMSMessage</see> to add.</param>
		/// <returns>
		/// The <see cref="SMSMessageCollection">collection</see> index at which the value has been added.
		/// </returns>
		public int Add(SMSMessage value)
		{
			// CollectionBase runs OnValidate and OnInsert first. The same message may be added
			// more than once.
			return List.Add(value);
		}

		/// <summary>
		/// Determines the index of a specific item in the <see cref="SMSMessageCollection">collection</see>. 
		/// </summary>
		/// <param name="value">The object to locate in the <see cref="SMSMessageCollection">collection</see>.
		/// </param>
		/// <returns>
		/// The index of <paramref>value</paramref> if found in the list; otherwise, -1.
		/// </returns>
		public int IndexOf(SMSMessage value)
		{
			// SMSMessage does not override Equals, so IndexOf, Contains and Remove match by
			// reference. An equal-looking copy, such as a deserialized one, is not found.
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts an element into the <see cref="SMSMessageCollection">collection</see> at the specified 
		/// index.
		/// </summary>
		/// <param name="value">
		/// The <see cref="SMSMessage">SMSMessage</see> to insert.
		/// </param>
		public void Insert(int index, SMSMessage value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the 
		/// <see cref="SMSMessageCollection">collection</see>.
		/// </summary>
		/// <param name="value">
		/// The <see cref="SMSMessage">SMSMessage</see> to remove.
		/// </param>
		public void Remove(SMSMessage value)
		{
			// Removes the first reference match. CollectionBase throws ArgumentException when the
			// message is absent.
			List.Remove(value);
		}

		/// <summary>
		/// Determines whether the <see cref="SMSMessageCollection">collection</see> contains a specific 
		/// element.
		/// </summary>
		/// <param name="value">
		/// The <see cref="SMSMessage">SMSMessage</see> to locate.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if value is found in the <see cref="SMSMessageCollection">collection</see>; 
		/// otherwise, <see langword="false"/>.
		/// </returns>
		public bool Contains(SMSMessage value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="index">
		/// The index at which the value is inserted.
		/// </param>
		/// <param name="value">
		/// The value to insert.
		/// </param>
		protected override void OnInsert(int index, Object value) 
		{
			// Null passes every hook, so callers enumerating the list must allow for null entries.
			if (value == null || value is SMSMessage)
			{
				return;
			}
			throw new ArgumentException(
				"value must be of type SMSMessage.", "value"); 
		}

		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="index">
		/// The index of the value being removed.
		/// </param>
		/// <param name="value">
		/// The value to remove.
		/// </param>
		protected override void OnRemove(int index, Object value)
		{
			if (value == null || value is SMSMessage)
			{
				return;
			}
			throw new ArgumentException(
				"value must be of type SMSMessage.", "value"); 	
		}

		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="index">
		/// The index of the value being replaced.
		/// </param>
		/// <param name="oldValue">
		/// The value being replaced.
		/// </param>
		/// <param name="newValue">
		/// The new value.
		/// </param>
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			if (newValue == null || newValue is SMSMessage)
			{
				return;
			}
			throw new ArgumentException(
				"newValue must be of type SMSMessage.", "newValue"); 	
		}

		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="value">
		/// The value to validate.
		/// </param>
		protected override void OnValidate(Object value)
		{
			// CollectionBase calls this for Add, Insert, Remove and the indexer setter, before the
			// specific hook.
			if (value == null || value is SMSMessage)
			{
				return;
			}
			throw new ArgumentException(
				"value must be of type SMSMessage.");
		}
	}
}
