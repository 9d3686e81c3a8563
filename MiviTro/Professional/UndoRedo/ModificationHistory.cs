using System;
using System.Collections.Generic;

namespace MiviTro.Professional.UndoRedo
{
	/// <summary>The undo and redo stacks of a document: each entry holds the value a property had before it was changed.</summary>
	public class ModificationHistory
	{
		public delegate void StoreValueEventHandler(object sender, bool isRedo, object propObject, string propName, object value, ref bool Cancel);
		public delegate void AfterStoreValueEventHandler(object sender, bool isRedo, object propObject, string propName, object value);

		public event StoreValueEventHandler OnStoreValue;
		public event AfterStoreValueEventHandler OnAfterStoreValue;

		Stack<PropertyValue> mUndo = new Stack<PropertyValue>();
		Stack<PropertyValue> mRedo = new Stack<PropertyValue>();
		Stack<bool> mEnable = new Stack<bool>();
		int mGroupCount = 0;

		public Stack<PropertyValue> UndoStackCollection { get { return mUndo; } }
		public Stack<PropertyValue> RedoStackCollection { get { return mRedo; } }
		public int UndoStackLength { get { return mUndo.Count; } }
		public int RedoStackLength { get { return mRedo.Count; } }

		/// <summary>The depth of the groups begun and not yet ended.</summary>
		public int GroupCount { get { return mGroupCount; } }

		/// <summary>True while an undo or redo applies stored values.</summary>
		public bool IsInAction { get; set; }

		/// <summary>False while the top of the PushEnable stack says so.</summary>
		public bool Enable { get { return mEnable.Count == 0 || mEnable.Peek(); } }

		public void PushEnable(bool enable)
		{
			mEnable.Push(enable);
		}

		public void PopEnable()
		{
			if (mEnable.Count > 0) mEnable.Pop();
		}

		/// <summary>Empties both stacks.</summary>
		public void Clear()
		{
			mUndo.Clear();
			mRedo.Clear();
			mGroupCount = 0;
		}

		internal static object CopyOf(object value)
		{
			if (value is ICloneable && !(value is string)) return ((ICloneable)value).Clone();
			return value;
		}

		/// <summary>Stores value as the value to give back to the property on undo.</summary>
		public void Store(object obj, string propName, object value)
		{
			if (!Enable || IsInAction) return;
			if (AddToStack(mUndo, false, obj, propName, CopyOf(value), true, true)) mRedo.Clear();
		}

		/// <summary>Stores the value the property has now (before newValue is set); newValue when the property can't be read.</summary>
		public void StoreEx(object obj, string propName, object newValue)
		{
			if (!Enable || IsInAction) return;
			object current = new PropertyValue(obj, propName, newValue).GetCurrentObjectPropertyValue();
			if (AddToStack(mUndo, false, obj, propName, current, true, true)) mRedo.Clear();
		}

		/// <summary>Begins (begin true) or ends a group of changes that undo as one step.</summary>
		public void StoreUndoGroup(bool begin, string description)
		{
			if (!Enable || IsInAction) return;
			if (begin) mGroupCount++;
			else if (mGroupCount > 0) mGroupCount--;
			AddToStack(mUndo, false, new UndoGroup(description), "", begin, false, false);
		}

		public void StoreUndoGroup(bool begin)
		{
			StoreUndoGroup(begin, "");
		}

		/// <summary>Pushes an entry on stack; raiseEvents lets the listeners cancel it. False when cancelled.</summary>
		public bool AddToStack(Stack<PropertyValue> stack, bool isRedo, object obj, string propName, object value, bool raiseEvents, bool checkGroups)
		{
			if (raiseEvents && OnStoreValue != null)
			{
				bool cancel = false;
				OnStoreValue(this, isRedo, obj, propName, value, ref cancel);
				if (cancel) return false;
			}
			stack.Push(new PropertyValue(obj, propName, value));
			if (raiseEvents && OnAfterStoreValue != null) OnAfterStoreValue(this, isRedo, obj, propName, value);
			return true;
		}

		void Apply(Stack<PropertyValue> from, Stack<PropertyValue> to, bool isRedo)
		{
			// a group is applied whole: the marker popped first opens it, the matching one closes it
			int depth = 0;
			int groups = mGroupCount;
			IsInAction = true;
			try
			{
				do
				{
					if (from.Count == 0) break;
					PropertyValue prop = from.Pop();
					object current = prop.GetCurrentObjectPropertyValue();
					// the listeners hear of each value moved to the other stack (isRedo: to the redo stack; inside a group GroupCount is above zero)
					bool cancel = false;
					if (OnStoreValue != null) OnStoreValue(this, !isRedo, prop.ObjectOfProperty, prop.PropertyName, current, ref cancel);
					to.Push(new PropertyValue(prop.ObjectOfProperty, prop.PropertyName, current));
					PushEnable(false);
					prop.UpdateObjectPropertyValue(true, true);
					PopEnable();
					if (prop.ObjectOfProperty is UndoGroup)
					{
						// the marker met first is false on both stacks (it turns over when moved)
						if (!(bool)prop.Value) depth++;
						else depth--;
						mGroupCount = groups + depth;
					}
					if (OnAfterStoreValue != null) OnAfterStoreValue(this, isRedo, prop.ObjectOfProperty, prop.PropertyName, prop.Value);
				} while (depth > 0);
			}
			finally
			{
				IsInAction = false;
				mGroupCount = groups;
			}
		}

		/// <summary>Undoes the last change (or group of changes).</summary>
		public void Undo()
		{
			Apply(mUndo, mRedo, false);
		}

		/// <summary>Redoes the last change undone.</summary>
		public void Redo()
		{
			Apply(mRedo, mUndo, true);
		}
	}
}
