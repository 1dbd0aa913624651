using System;
using System.Collections;


namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// Maintains a collection of objects that implement 
	/// <see cref="ISMSInterface">ISMSInterface</see>.
	/// </summary>
	[Serializable]
	public class SMSInterfaceCollection : CollectionBase
	{
		/// <summary>
		/// Returns the <see cref="ISMSInterface">ISMSInterface</see> at 
		/// the specified index.
		/// </summary>
		public ISMSInterface this[int index]
		{
			get
			{
				return((ISMSInterface) List[index]);
			}
			set
			{
				// Goes through OnValidate and OnSet. SMSType is not checked here, so this can
				// store a second interface of a type that is already present.
				List[index] = value;
			}
		}

		/// <summary>
		/// Adds an object that implements <see cref="ISMSInterface">ISMSInterface</see>
		/// to this <see cref="SMSInterfaceCollection">collection</see>.
		/// </summary>
		/// <param name="value">
		/// The <see cref="ISMSInterface">ISMSInterface</see> to 
		/// add to the end of the <see cref="SMSInterfaceCollection">collection</see>.
		/// </param>
		/// <returns>
		/// The <see cref="SMSInterfaceCollection">collection</see> index at which the value has been added.
		/// </returns>
		public int Add(ISMSInterface value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Determines the index of a specific item in the <see cref="SMSInterfaceCollection">collection</see>. 
		/// </summary>
		/// <param name="value">The object to locate in the <see cref="SMSInterfaceCollection">collection</see>.
		/// </param>
		/// <returns>
		/// The index of <paramref>value</paramref> if found in the list; otherwise, -1.
		/// </returns>
		public int IndexOf(ISMSInterface value)
		{
			// Unlike Contains and Remove, this searches with Equals. It can return -1 for an
			// interface whose type Contains reports as present.
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts an element into the <see cref="SMSInterfaceCollection">collection</see> at the specified 
		/// index.
		/// </summary>
		/// <param name="value">
		/// The <see cref="ISMSInterface">ISMSInterface</see> to insert.
		/// </param>
		public void Insert(int index, ISMSInterface value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes the first element with the same SMS type as the specified object from the 
		/// <see cref="SMSInterfaceCollection">collection</see>.
		/// </summary>
		/// <param name="value">
		/// The <see cref="ISMSInterface">ISMSInterface</see> to remove.
		/// </param>
		public void Remove(ISMSInterface value)
		{
		    // Matching is by SMSType, not by reference, so any stored interface of the same type
		    // is removed. When nothing matches, the list is left unchanged and no exception is
		    // thrown. A null value, or a null entry in the list, throws NullReferenceException.
		    foreach (ISMSInterface item in List)
		    {
		        if (item.SMSType == value.SMSType)
		        {
		            // Removing from the list invalidates the running enumerator, so the loop has
		            // to stop here. Without the break, the next step would throw
		            // InvalidOperationException.
		            List.Remove(item);
		            break;
		        }
		    }
		}

		/// <summary>
		/// Determines whether the <see cref="SMSInterfaceCollection">collection</see> contains an 
		/// element with the same SMS type.
		/// </summary>
		/// <param name="value">
		/// The <see cref="ISMSInterface">ISMSInterface</see> to locate.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if value is found in the <see cref="SMSInterfaceCollection">collection</see>; 
		/// otherwise, <see langword="false"/>.
		/// </returns>
		public bool Contains(ISMSInterface value)
		{
		    // Uses the same SMSType equality as Remove, so Contains followed by Add keeps at most
		    // one interface per type. SMSRemote.GetSMSInterfaces relies on that.
		    foreach (ISMSInterface item in List)
		    {
		        if (item.SMSType == value.SMSType)
		        {
		            return true;
		        }
		    }

			return false;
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
			// Null passes this check, yet Remove and Contains dereference every entry, so a stored
			// null makes them throw.
			if (value == null || value is ISMSInterface)
			{
				return;
			}
			throw new ArgumentException(
				"value must be of type ISMSInterface.", "value"); 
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
			if (value == null || value is ISMSInterface)
			{
				return;
			}
			throw new ArgumentException(
				"value must be of type ISMSInterface.", "value"); 	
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
			if (newValue == null || newValue is ISMSInterface)
			{
				return;
			}
			throw new ArgumentException(
				"newValue must be of type ISMSInterface.", "newValue"); 	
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
			if (value == null || value is ISMSInterface)
			{
				return;
			}
			throw new ArgumentException(
				"value must be of type ISMSInterface.");
		}
	}
}
