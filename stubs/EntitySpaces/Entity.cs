// A stand-in for the EntitySpaces entity: one row held as current and original column values with
// a row state, loaded by a query and saved as INSERT, UPDATE or DELETE on SQLite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text;
using EntitySpaces.Interfaces;

namespace EntitySpaces.Core
{
	internal interface IEntityOwner
	{
		void OnMarkedAsDeleted(esEntity entity);
	}

	[Serializable]
	public abstract class esEntity : INotifyPropertyChanged
	{
		private Dictionary<string, object> currentValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, object> originalValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private List<string> modifiedColumns = new List<string>();
		private esDataRowState rowState = esDataRowState.Detached;

		[NonSerialized]
		internal esConnection connection;

		[NonSerialized]
		internal IEntityOwner owner;

		[NonSerialized]
		private esEntityData data;

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected abstract IMetadata Meta { get; }

		public abstract esEntity CreateInstance();

		public abstract void SetProperties(IDictionary values);

		public abstract void SetProperty(string name, object value);

		public esEntityData es
		{
			get
			{
				if (this.data == null)
					this.data = new esEntityData(this);
				return this.data;
			}
		}

		public esDataRowState RowState
		{
			get { return this.rowState; }
		}

		protected esConnection Connection
		{
			get
			{
				if (this.connection == null)
					this.connection = new esConnection();
				return this.connection;
			}
		}

		#region Column values

		protected System.Guid? GetSystemGuid(string columnName)
		{
			return (System.Guid?)this.GetColumn(columnName);
		}

		protected bool SetSystemGuid(string columnName, System.Guid? value)
		{
			return this.SetValue(columnName, value);
		}

		protected System.Int32? GetSystemInt32(string columnName)
		{
			return (System.Int32?)this.GetColumn(columnName);
		}

		protected bool SetSystemInt32(string columnName, System.Int32? value)
		{
			return this.SetValue(columnName, value);
		}

		protected System.DateTime? GetSystemDateTime(string columnName)
		{
			return (System.DateTime?)this.GetColumn(columnName);
		}

		protected bool SetSystemDateTime(string columnName, System.DateTime? value)
		{
			return this.SetValue(columnName, value);
		}

		protected void SetColumn(string columnName, object value)
		{
			this.SetValue(columnName, value);
		}

		public bool ContainsColumn(string columnName)
		{
			return this.currentValues.ContainsKey(columnName);
		}

		public object GetOriginalColumnValue(string columnName)
		{
			object value;
			this.originalValues.TryGetValue(columnName, out value);
			return value;
		}

		/// <summary>
		/// The values of the columns that the metadata does not declare (as a query brought them).
		/// </summary>
		public Dictionary<string, object> GetExtraColumns()
		{
			Dictionary<string, object> extra = new Dictionary<string, object>();
			IMetadata meta = this.Meta;
			foreach (KeyValuePair<string, object> kvp in this.currentValues)
			{
				if (meta.Columns.FindByColumnName(kvp.Key) == null)
					extra.Add(kvp.Key, kvp.Value);
			}
			return extra;
		}

		public void SetExtraColumns(Dictionary<string, object> extraColumns)
		{
			foreach (KeyValuePair<string, object> kvp in extraColumns)
				this.currentValues[kvp.Key] = kvp.Value;
		}

		private object GetColumn(string columnName)
		{
			object value;
			this.currentValues.TryGetValue(columnName, out value);
			return value;
		}

		/// <summary>
		/// Sets a current value; a new entity becomes Added, an unchanged one Modified, and the
		/// column is listed as modified. Returns false when the value was already there.
		/// </summary>
		private bool SetValue(string columnName, object value)
		{
			object old;
			if (this.currentValues.TryGetValue(columnName, out old) && object.Equals(old, value))
				return false;

			this.currentValues[columnName] = value;

			if (this.rowState == esDataRowState.Detached)
				this.rowState = esDataRowState.Added;
			else if (this.rowState == esDataRowState.Unchanged)
				this.rowState = esDataRowState.Modified;

			if (!this.modifiedColumns.Contains(columnName))
				this.modifiedColumns.Add(columnName);
			return true;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		protected virtual esEntityDebuggerView[] Debug
		{
			get
			{
				List<esEntityDebuggerView> views = new List<esEntityDebuggerView>();
				foreach (KeyValuePair<string, object> kvp in this.currentValues)
					views.Add(new esEntityDebuggerView(kvp.Key, kvp.Value));
				return views.ToArray();
			}
		}

		#endregion

		#region Row state

		/// <summary>
		/// The current values become the original ones and the row Unchanged; a deleted row is
		/// gone and becomes Detached.
		/// </summary>
		public void AcceptChanges()
		{
			if (this.rowState == esDataRowState.Deleted)
			{
				this.currentValues.Clear();
				this.originalValues.Clear();
				this.rowState = esDataRowState.Detached;
			}
			else
			{
				this.originalValues = new Dictionary<string, object>(this.currentValues, StringComparer.OrdinalIgnoreCase);
				this.rowState = esDataRowState.Unchanged;
			}
			this.modifiedColumns.Clear();
		}

		/// <summary>
		/// The current values are cleared and the original ones kept, so the row can be deleted by
		/// its original key; a collection holding the entity moves it to its deleted entities.
		/// </summary>
		public void MarkAsDeleted()
		{
			this.currentValues.Clear();
			this.modifiedColumns.Clear();
			this.rowState = esDataRowState.Deleted;

			if (this.owner != null)
				this.owner.OnMarkedAsDeleted(this);
		}

		#endregion

		#region Load & Save

		protected bool OnQueryLoaded(DataTable table)
		{
			if (table.Rows.Count == 0)
				return false;

			this.LoadRow(table.Rows[0]);
			return true;
		}

		protected bool Load(esQueryType queryType, string query, esParameters parms)
		{
			DataTable table = esSqliteProvider.Execute(this.Connection, esSqliteProvider.ToCommandType(queryType), query, parms);
			return this.OnQueryLoaded(table);
		}

		/// <summary>
		/// Takes a row's values as Unchanged; a declared column's value is read back as the type
		/// its provider map names.
		/// </summary>
		internal void LoadRow(DataRow row)
		{
			IMetadata meta = this.Meta;
			esProviderSpecificMetadata map = meta.GetProviderMetadata(this.Connection.ProviderMetadataKey);

			foreach (DataColumn column in row.Table.Columns)
			{
				object value = row[column] == DBNull.Value ? null : row[column];
				esColumnMetadata col = meta.Columns.FindByColumnName(column.ColumnName);
				if (col == null)
				{
					this.currentValues[column.ColumnName] = value;
					continue;
				}

				if (value != null)
					value = ConvertValue(value, Type.GetType(map.GetTypeMap(col.PropertyName).SystemType, true));
				this.currentValues[col.Name] = value;
			}

			this.originalValues = new Dictionary<string, object>(this.currentValues, StringComparer.OrdinalIgnoreCase);
			this.modifiedColumns.Clear();
			this.rowState = esDataRowState.Unchanged;
		}

		private static object ConvertValue(object value, Type type)
		{
			if (type.IsInstanceOfType(value))
				return value;
			if (type == typeof(System.Guid))
				return value is byte[] ? new System.Guid((byte[])value) : new System.Guid(value.ToString());
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		public void Save()
		{
			this.Save(this.Connection.SqlAccessType);
		}

		/// <summary>
		/// Writes the row as its state says: Added is inserted (and read back, so the columns the
		/// database fills are known), Modified is updated, Deleted is deleted by the original key.
		/// Then the changes are accepted.
		/// </summary>
		public void Save(esSqlAccessType sqlAccessType)
		{
			esDataRowState state = this.rowState;
			if (state != esDataRowState.Added && state != esDataRowState.Modified && state != esDataRowState.Deleted)
				return;

			IMetadata meta = this.Meta;
			esProviderSpecificMetadata map = meta.GetProviderMetadata(this.Connection.ProviderMetadataKey);

			// The columns written and the key columns the row is found by.
			List<esColumnMetadata> values = new List<esColumnMetadata>();
			List<esColumnMetadata> keys = new List<esColumnMetadata>();
			foreach (esColumnMetadata col in meta.Columns)
			{
				if (state == esDataRowState.Added)
				{
					// A null column with a default is left to the database.
					if (this.GetColumn(col.Name) != null || !col.HasDefault)
						values.Add(col);
				}
				else
				{
					if (col.IsInPrimaryKey)
						keys.Add(col);
					if (state == esDataRowState.Modified && this.modifiedColumns.Contains(col.Name))
						values.Add(col);
				}
			}

			// A row set Modified with no changed column listed is written whole.
			if (state == esDataRowState.Modified && values.Count == 0)
				values.AddRange(meta.Columns);

			esParameters parms = new esParameters();
			string text;

			if (sqlAccessType == esSqlAccessType.StoredProcedure)
			{
				foreach (esColumnMetadata col in values)
					parms.Add(col.PropertyName, this.GetColumn(col.Name));
				foreach (esColumnMetadata col in keys)
				{
					if (!values.Contains(col))
						parms.Add(col.PropertyName, this.GetOriginalColumnValue(col.Name));
				}
				text = state == esDataRowState.Added ? map.spInsert : state == esDataRowState.Modified ? map.spUpdate : map.spDelete;
			}
			else
			{
				string table = esSqliteProvider.Quote(map.Destination);
				List<string> columns = new List<string>();
				List<string> names = new List<string>();
				foreach (esColumnMetadata col in values)
				{
					string name = "@p" + parms.Count;
					parms.Add(name, this.GetColumn(col.Name));
					columns.Add(esSqliteProvider.Quote(col.Name));
					names.Add(name);
				}

				List<string> where = new List<string>();
				foreach (esColumnMetadata col in keys)
				{
					string name = "@p" + parms.Count;
					parms.Add(name, this.GetOriginalColumnValue(col.Name));
					where.Add(esSqliteProvider.Quote(col.Name) + " = " + name);
				}

				if (state == esDataRowState.Added)
				{
					text = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", names) + ");"
						+ " SELECT * FROM " + table + " WHERE rowid = last_insert_rowid()";
				}
				else if (state == esDataRowState.Modified)
				{
					StringBuilder set = new StringBuilder();
					for (int i = 0; i < columns.Count; i++)
						set.Append((i == 0 ? "" : ", ") + columns[i] + " = " + names[i]);
					text = "UPDATE " + table + " SET " + set + " WHERE " + string.Join(" AND ", where);
				}
				else
				{
					text = "DELETE FROM " + table + " WHERE " + string.Join(" AND ", where);
				}
			}

			DataTable result = esSqliteProvider.Execute(this.Connection,
				sqlAccessType == esSqlAccessType.StoredProcedure ? CommandType.StoredProcedure : CommandType.Text, text, parms);

			if (state == esDataRowState.Added && result.Rows.Count > 0)
				this.LoadRow(result.Rows[0]);
			else
				this.AcceptChanges();
		}

		#endregion

		/// <summary>
		/// The entity's state as the generated code reads it through es.
		/// </summary>
		public class esEntityData
		{
			private esEntity entity;

			internal esEntityData(esEntity entity)
			{
				this.entity = entity;
			}

			public bool IsDeleted
			{
				get { return this.entity.rowState == esDataRowState.Deleted; }
			}

			public List<string> ModifiedColumns
			{
				get { return this.entity.modifiedColumns; }
			}

			public esDataRowState RowState
			{
				get { return this.entity.rowState; }
				set { this.entity.rowState = value; }
			}

			public esConnection Connection
			{
				get { return this.entity.Connection; }
			}

			public string spLoadByPrimaryKey
			{
				get { return this.entity.Meta.GetProviderMetadata(this.entity.Connection.ProviderMetadataKey).spLoadByPrimaryKey; }
			}
		}
	}

	public class esEntityDebuggerView
	{
		public esEntityDebuggerView(string property, object value)
		{
			this.Property = property;
			this.Value = value;
		}

		public string Property { get; private set; }
		public object Value { get; private set; }
	}
}
