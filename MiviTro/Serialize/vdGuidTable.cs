using System; 

namespace MiviTro.Serialize
{
	/// <summary>
	/// Two-way table between objects and Guids. Both dictionaries must always hold the same pairs,
	/// so every change updates both.
	/// </summary>
	public abstract class vdGuidTable
	{
		#region colection part

		internal System.Collections.Generic.Dictionary<Guid, object> mHandleTableGuid_Key=new System.Collections.Generic.Dictionary<Guid, object>(); 
		internal System.Collections.Generic.Dictionary<object, Guid> mHandleTableGuid_Value=new System.Collections.Generic.Dictionary<object, Guid>();

		public event vdGuidTableEventHandler ErrorResolve;

		#region vdTable Exception class
		public sealed class vdGuidTableException: Exception
		{
			public vdGuidTableException(string Message): base(Message){}
		}
		#endregion
		public class vdGuidTableEventArgs
		{
			#region Events part
			public enum ResolveFlag:int
			{
				Auto=0,
				ThrowException=1,
				OwnFixed=2,
				None=3, 
			}
			public enum ErrorTypeFlag:int
			{
				SameObjectsWithDifferentGuid=0,
				SameGuidInDifferentObjects=1,
				EmptyGuid=2, 
			}


			ResolveFlag m_resolveflag;
			vdGuidTable m_Sender;
			object m_ObjectReference;
			Guid m_ObjectGuid=Guid.Empty;
			ErrorTypeFlag m_errortype;
			public vdGuidTable Sender
			{
				get{return m_Sender;}
			}
			public object ObjectReference
			{
				get{return m_ObjectReference;}
			}
			public Guid ObjectGuid
			{
				get{return m_ObjectGuid;}
				set{m_ObjectGuid=value;}
			}
			public ErrorTypeFlag ErrorType
			{
				get{return m_errortype;}
			}
			public void SetResolveFlag(ResolveFlag flag)
			{
				m_resolveflag=flag;
			}
			internal ResolveFlag Resolve
			{
				get{return m_resolveflag;}
				set{m_resolveflag=value;}
			}
			internal void SetErrorType(ErrorTypeFlag flag)
			{
				m_errortype=flag;
			}
			internal void SetObjectReference(object _ObjectReference)
			{
				m_ObjectReference=_ObjectReference;
			}
			#endregion
			internal vdGuidTableEventArgs(vdGuidTable _Sender)
			{
				m_Sender=_Sender;
			}
		}
		public delegate void vdGuidTableEventHandler(vdGuidTableEventArgs args);
		/// <summary>
		/// One args instance is reused for every callback. Handlers must not keep it after they
		/// return.
		/// </summary>
		vdGuidTableEventArgs m_args;
		public vdGuidTable()
		{
			m_args=new vdGuidTableEventArgs(this);
		}
		/// <summary>
		/// Always makes a fresh Guid. Adding an object already in the table throws from
		/// Dictionary.Add.
		/// </summary>
		private  Guid SimpleAddObject(object obj)
		{
			Guid guid = Guid.NewGuid();
			mHandleTableGuid_Value.Add(obj,guid);
			mHandleTableGuid_Key.Add(guid,obj);
			return guid;

		}
		/// <summary>
		/// If object already in Table the Guid in Table will be used in all othe cases 
		/// a)the passed Guid will be used 
		/// b)a new guid will be generated over written the user guid in case of conficted
		/// with the already in the table  
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="guid">if empty a new will be generated</param>
		/// <returns>Guid in the table that corresponds to the object</returns>
		public Guid SetObjectGuid(object  obj,Guid guid)
		{
			//First look if we have that object in the table
			bool objectcheck=mHandleTableGuid_Value.ContainsKey(obj);  
			//if they are in that means that do have the same guid already and the 
			//evrything is ok but if the guid we want to use is different we want to know
            //about it
			if (objectcheck) 
			{
				//get the object guid,and check that is different from the empty.
				Guid objguid=mHandleTableGuid_Value[obj];
				if (!(guid.Equals(Guid.Empty)))
				{
                //try to add the passedguid in the guid list if it is different from the one 
                //already in the table 
                if (!(objguid.Equals(guid)))
				   if (ErrorResolve!=null)
				   {
					    // Resolve is reset to Auto before each callback, so a handler that sets
					    // nothing gets the default behaviour.
					    m_args.Resolve=vdGuidTableEventArgs.ResolveFlag.Auto;
                        m_args.SetObjectReference(obj);
						m_args.ObjectGuid=guid;
				        m_args.SetErrorType(vdGuidTableEventArgs.ErrorTypeFlag.SameObjectsWithDifferentGuid);
                        ErrorResolve(m_args);
						switch(m_args.Resolve)
						{
							case (vdGuidTableEventArgs.ResolveFlag.None)	:return Guid.Empty;
							// Auto keeps the Guid already stored, since one object holds only one
							// Guid.
							case (vdGuidTableEventArgs.ResolveFlag.Auto)	:return objguid;//the object already inserted and has a guid. the same object cannot have two guids
																			 //if you want to change object guid call
																			 //InternalReplaceGuid(object obj,Guid newguid);
							case (vdGuidTableEventArgs.ResolveFlag.ThrowException):throw (new vdGuidTableException("Object with guid "+guid.ToString()+"already exist in Guid Handle Table with guid "+objguid.ToString()));
							// OwnFixed: if the handler put in a different Guid, the call is
							// retried with that Guid. This can recurse again if that Guid clashes
							// too.
							default:
								if(!m_args.ObjectGuid.Equals(guid))
									return SetObjectGuid(obj,m_args.ObjectGuid);
								return objguid;//the object already inserted and has a guid. the same object cannot have two guids
						} 
					}
					else
						return objguid;
					else 
						return objguid;
				}
				return objguid;
			}
			else 
			{
				if (!(guid.Equals(Guid.Empty)))
				{
				   bool check=mHandleTableGuid_Key.ContainsKey(guid);
				   if (!check)
				   {
					  mHandleTableGuid_Value.Add(obj,guid);
					  mHandleTableGuid_Key.Add(guid,obj);
					  return guid;
				   }
				   else
				   {
					   object hashedobj=mHandleTableGuid_Key[guid];  //get the object this guid corresponds to
					  if (ErrorResolve!=null)
					  {
						  m_args.Resolve=vdGuidTableEventArgs.ResolveFlag.Auto;
						  m_args.SetObjectReference(obj);
						  m_args.ObjectGuid=guid;
						  m_args.SetErrorType(vdGuidTableEventArgs.ErrorTypeFlag.SameGuidInDifferentObjects);
						  ErrorResolve(m_args);
						  switch (m_args.Resolve)
						  {
							  case (vdGuidTableEventArgs.ResolveFlag.None)	:return Guid.Empty;
							  // Auto gives the new object a fresh Guid and leaves the existing
							  // owner alone.
							  case (vdGuidTableEventArgs.ResolveFlag.Auto)	:return SimpleAddObject(obj);//assign a new guid to the new object
							  case (vdGuidTableEventArgs.ResolveFlag.ThrowException):throw (new vdGuidTableException("Passed guid "+guid.ToString()+"already exist in different object "+hashedobj.ToString()));
							  default:
								  if(!m_args.ObjectGuid.Equals(guid))
									  return SetObjectGuid(obj,m_args.ObjectGuid);
								  return SimpleAddObject(obj);//assign a new guid to the new object
						   }
					    }
						else
							return SimpleAddObject(obj);
				   }
				 }
				 else//the passed guid is empty and no guid is in the table
				 {
						// With an empty Guid the handler can give its own Guid, keep Auto for a
						// new one, or pick None to leave the object out of the table.
						if (ErrorResolve!=null)
						{
							  m_args.Resolve=vdGuidTableEventArgs.ResolveFlag.Auto;
							  m_args.SetObjectReference(obj);
							  m_args.ObjectGuid=guid;
							  m_args.SetErrorType(vdGuidTableEventArgs.ErrorTypeFlag.EmptyGuid);
							  ErrorResolve(m_args);
							  if (m_args.Resolve == vdGuidTableEventArgs.ResolveFlag.None)
								  return Guid.Empty;
							  // m_args.ObjectGuid !=Guid.Empty: we assign to object the user guid!
							  // m_args.Resolve == vdGuidTableEventArgs.ResolveFlag.Auto : we assign to object a new guid!
							  if ((!m_args.ObjectGuid.Equals(Guid.Empty)) ||(m_args.Resolve==vdGuidTableEventArgs.ResolveFlag.Auto))
							  {
								  // Auto with no Guid from the handler generates one and then runs
								  // the normal insert path again.
								  if (m_args.ObjectGuid.Equals(Guid.Empty))
									  m_args.ObjectGuid=Guid.NewGuid();
								  return SetObjectGuid(obj,m_args.ObjectGuid);
							  }
							  else if (m_args.Resolve == vdGuidTableEventArgs.ResolveFlag.OwnFixed)             
							  {
								  // m_args.ObjectGuid == Guid.Empty  assignd a guid Empty to object! Not have to be
								  if (!m_args.ObjectGuid.Equals(Guid.Empty))
									  return SetObjectGuid(obj,m_args.ObjectGuid);
							  }
							  else if (m_args.Resolve == vdGuidTableEventArgs.ResolveFlag.ThrowException)
								  throw (new vdGuidTableException("Passed Guid is Empty"));
							  // OwnFixed with an empty Guid ends here, and the object gets a
							  // generated Guid.
							  return SimpleAddObject(obj);//assign a new guid to the new object
						
	                    }
					    else//we do not have a callback so we create new guid
							return SimpleAddObject(obj);
				 }
			}
		}
		/// <summary>
		/// Replace the Guid of the object with the new Guid.
		/// </summary>
		/// <param name="obj">The Object</param>
		/// <param name="newguid">The newguid.</param>
		public bool InternalReplaceGuid(object obj,Guid newguid)
		{
			bool check=mHandleTableGuid_Value.ContainsKey(obj);  
			if (check) 
			{
				Guid objguid=mHandleTableGuid_Value[obj];
				// When newguid is non-empty, the old Guid key is removed before the new one is
				// added, so the reverse table has no stale entries.
				if (!(newguid.Equals(Guid.Empty)))
				{
					if (!(objguid.Equals(newguid)))
					{
							mHandleTableGuid_Value[obj]=newguid;
							mHandleTableGuid_Key.Remove(objguid);
							mHandleTableGuid_Key.Add(newguid,obj);
							return true;
					}
					else
						return false;
				}
				else
				{
					// With an empty newguid the old key is removed and the empty Guid is stored. A second
					// empty key makes Add throw.
					mHandleTableGuid_Value[obj]=newguid;
					mHandleTableGuid_Key.Remove(objguid);
					mHandleTableGuid_Key.Add(newguid,obj);
					return true;
				}
			}
			else 
			{
				// Adding an unknown object under a Guid that is already used throws from Add,
				// leaving the object half-inserted in the first dictionary.
				mHandleTableGuid_Value.Add(obj,newguid);
				mHandleTableGuid_Key.Add(newguid,obj);
				return true;
			}
		}
		public object GetGuidObject(Guid guid)
		{
			if (mHandleTableGuid_Key.ContainsKey(guid)) 
				return mHandleTableGuid_Key[guid];
			else
				return null;
		}
		public Guid GetObjectGuid(object obj)
		{
			if (mHandleTableGuid_Value.ContainsKey(obj)) 
				return mHandleTableGuid_Value[obj];
			return Guid.Empty;
		}
		public void ClearGuids()
		{
			mHandleTableGuid_Key.Clear();
			mHandleTableGuid_Value.Clear();
		}
		public void RemoveObjectGuid(object obj)
		{
			if (mHandleTableGuid_Value.ContainsKey(obj))
			{
				mHandleTableGuid_Key.Remove(mHandleTableGuid_Value[obj]);
				mHandleTableGuid_Value.Remove(obj);
			}
		}

		public int Count
		{
			get{return mHandleTableGuid_Key.Count;}
		}

		public Guid[] Guids()
		{
			Guid[] guids = new Guid[Count];
			mHandleTableGuid_Key.Keys.CopyTo(guids,0);
			return guids;
		}

		#endregion
	}

}
