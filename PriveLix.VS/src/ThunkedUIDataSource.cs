/*
 * Wraps an inner Visual Studio UI data source and substitutes transformed values for chosen
 * properties while forwarding everything else unchanged. AddPropertyThunk registers a name with a
 * thunk. On the first read of that name, the inner value is wrapped in a ThunkedUIObject that runs
 * the thunk over the inner data. Change events from the inner source arrive through an EventSink,
 * are rewrapped and passed on to this source's own subscribers. Disconnect, reached from Close,
 * from the inner source disconnecting, or from a failed constructor, drops the thunks, the inner
 * subscription and every subscriber.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Internal.VisualStudio.PlatformUI;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
    internal class ThunkedUIDataSource : IVsUIDataSource
    {
        /// <summary>
        /// The wrapped source. Every call for a name without a thunk, and every set, reset, verb
        /// and enumeration call, goes straight to it.
        /// </summary>
        public readonly IVsUIDataSource Inner;
        /// <summary>
        /// A fresh GUID per instance, so this wrapper never reports the same shape as any other
        /// data source.
        /// </summary>
        private readonly Guid shapeId;
        /// <summary>
        /// Thunked property names mapped to their cached wrappers. Once Disconnect clears it, every
        /// name falls through to Inner.
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<string, Property> properties;
        /// <summary>
        /// This source's own listeners, keyed by the cookie handed out by
        /// AdvisePropertyChangeEvents.
        /// </summary>
        private readonly VsUICookieTable<IVsUIDataSourcePropertyChangeEvents> subscribers;
        /// <summary>
        /// A subscription for events from <see cref="Inner"/>.
        /// </summary>
        private ISubscription eventSubscription;

        /// <summary>
        /// Maps the inner object's data, cast to T, to the data this wrapper reports for the
        /// property.
        /// </summary>
        public delegate T PropertyThunk<T>(T inner);

        /// <summary>
        /// The sink is subscribed to the inner source, so the inner source's change and disconnect
        /// events run back into this instance.
        /// </summary>
        public ThunkedUIDataSource(IVsUIDataSource inner)
        {
            try
            {
                this.Inner = inner;
                this.shapeId = Guid.NewGuid();
                this.properties = new System.Collections.Generic.Dictionary<string, Property>();
                this.subscribers = new VsUICookieTable<IVsUIDataSourcePropertyChangeEvents>();

                var sink = new EventSink(this);
                this.eventSubscription = inner.SubscribePropertyChangeEvents(sink);
            }
            catch
            {
                // As we are in the constructor, we may never be disposed by the CLR.
                // So we need to undo anything we succeeded in before throwing.
                this.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Dictionary.Add throws if the name already has a thunk. The Property starts with no
        /// cached wrapper, so none is built until the name is first read.
        /// </summary>
        public void AddPropertyThunk<T>(string name, PropertyThunk<T> thunk) where T : class
        {
            this.properties.Add(name, new Property(null, inner => new ThunkedUIObject<T>(inner, thunk)));
        }

        #region IVsUIDataSource Members

        /// <summary>
        /// For a thunked name, the wrapper is built once from the inner value and then served from
        /// the cache. It is rebuilt only after the inner source reports a change to that name.
        /// </summary>
        public int GetValue(string name, out IVsUIObject ppValue)
        {
            Property prop;
            if (!this.properties.TryGetValue(name, out prop))
            {
                return this.Inner.GetValue(name, out ppValue);
            }

            if (prop.Value == null)
            {
                int success;
                // A failing inner HRESULT is returned as is, and nothing is cached, so the next
                // call tries again.
                success = this.Inner.GetValue(name, out var value);
                if (ErrorHandler.Failed(success))
                {
                    ppValue = null;
                    return success;
                }

                try
                {
                    // Thunk builds a ThunkedUIObject around the inner object. The data itself is
                    // transformed later, when get_Data is called.
                    prop.Value = prop.Thunk(value);
                }
                catch (Exception ex)
                {
                    PriveLix.Utils.Log.ReportException(ex);

                    ppValue = null;
                    return VSConstants.E_UNEXPECTED;
                }
            }

            ppValue = prop.Value;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Each non-empty array receives only its element 0, and null or empty arrays are skipped.
        /// For example, a one-slot pTypeName with null pDataFormat and pValue yields just the type
        /// name.
        /// </summary>
        public int QueryValue(string name, string[] pTypeName, uint[] pDataFormat, object[] pValue)
        {
            Property prop;
            if (!this.properties.TryGetValue(name, out prop))
            {
                return this.Inner.QueryValue(name, pTypeName, pDataFormat, pValue);
            }

            if (prop.Value == null)
            {
                // This builds and caches the wrapper the same way GetValue does, but leaves the
                // caller's arrays untouched on failure.
                int success = this.Inner.GetValue(name, out var value);
                if (ErrorHandler.Failed(success))
                {
                    return success;
                }

                try
                {
                    prop.Value = prop.Thunk(value);
                }
                catch (Exception ex)
                {
                    PriveLix.Utils.Log.ReportException(ex);

                    return VSConstants.E_UNEXPECTED;
                }
            }

            int hr;
            if (pTypeName != null && pTypeName.Length != 0)
            {
                // Type and format come from the inner object, because ThunkedUIObject forwards
                // these calls.
                hr = prop.Value.get_Type(out pTypeName[0]);
                if (ErrorHandler.Failed(hr))
                {
                    return hr;
                }
            }

            if (pDataFormat != null && pDataFormat.Length != 0)
            {
                hr = prop.Value.get_Format(out pDataFormat[0]);
                if (ErrorHandler.Failed(hr))
                {
                    return hr;
                }
            }

            if (pValue != null && pValue.Length != 0)
            {
                // This goes through the wrapper, so pValue[0] receives the thunked data rather
                // than the inner data.
                hr = prop.Value.get_Data(out pValue[0]);
                if (ErrorHandler.Failed(hr))
                {
                    // The first failing HRESULT is returned, and slots for later arrays stay
                    // unfilled.
                    return hr;
                }
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Writes bypass the cache. A thunked name shows the new value only after the inner source
        /// raises its change event, which clears the cached wrapper.
        /// </summary>
        public int SetValue(string prop, IVsUIObject pValue)
        {
            return this.Inner.SetValue(prop, pValue);
        }

        public int ResetValue(string prop)
        {
            return this.Inner.ResetValue(prop);
        }

        public int Invoke(string verb, object pvaIn, out object pvaOut)
        {
            return this.Inner.Invoke(verb, pvaIn, out pvaOut);
        }

        public int EnumVerbs(out IVsUIEnumDataSourceVerbs ppEnum)
        {
            return this.Inner.EnumVerbs(out ppEnum);
        }

        public int EnumProperties(out IVsUIEnumDataSourceProperties ppEnum)
        {
            return this.Inner.EnumProperties(out ppEnum);
        }

        public int GetShapeIdentifier(out Guid pGuid, out uint pdw)
        {
            // The second output is always 0.
            pGuid = this.shapeId;
            pdw = 0;
            return VSConstants.S_OK;
        }

        public int AdvisePropertyChangeEvents(IVsUIDataSourcePropertyChangeEvents pAdvise, out uint pCookie)
        {
            // Subscribers are kept here, not registered with Inner. Events reach them only through
            // the forwarding in OnInnerPropertyChanged and NotifyPropertyChanged.
            pCookie = this.subscribers.Insert(pAdvise);
            return VSConstants.S_OK;
        }

        public int UnadvisePropertyChangeEvents(uint cookie)
        {
            this.subscribers.Remove(cookie);
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsUISimpleDataSource Members

        /// <summary>
        /// The wrapper releases its own subscriptions and subscribers before asking the inner
        /// source to close.
        /// </summary>
        public int Close()
        {
            this.Disconnect();
            return this.Inner.Close();
        }

        #endregion

        /// <summary>
        /// Releases references to other objects.
        /// </summary>
        protected void Disconnect()
        {
            // The null check matters when the constructor failed before the dictionary was
            // assigned.
            if (this.properties != null)
            {
                this.properties.Clear();
            }

            if (this.eventSubscription != null)
            {
                // The field is set to null so that a second Disconnect, for example Close followed
                // by the inner source's disconnect event, does not unsubscribe twice.
                this.eventSubscription.Unsubscribe();
                this.eventSubscription = null;
            }

            // Each subscriber is told that this source is going away before the table is emptied,
            // so no later change is forwarded to it.
            subscribers.ForEach(delegate (uint _, IVsUIDataSourcePropertyChangeEvents subscriber)
            {
                subscriber.Disconnect(this);
            });
            this.subscribers.Clear();
        }

        /// <summary>
        /// A hook for derived classes. It runs before subscribers are notified, only for changes
        /// coming from Inner, and receives the thunked old and new values.
        /// </summary>
        protected virtual void OnAfterPropertyChanged(string name, IVsUIObject oldValue, IVsUIObject newValue)
        {
        }

        /// <summary>
        /// Lets a derived class announce a change to a name without the inner source raising one.
        /// Subscribers receive the current value as both old and new. A failing inner read throws
        /// here instead of returning an HRESULT. OnAfterPropertyChanged is not called.
        /// </summary>
        protected void NotifyPropertyChanged(string name)
        {
            IVsUIObject oldValue, newValue;
            Property prop;
            if (this.properties.TryGetValue(name, out prop))
            {
                if (prop.Value == null)
                {
                    ErrorHandler.ThrowOnFailure(this.Inner.GetValue(name, out var value));
                    // For a thunked name, this fills the same cache that GetValue uses, so later
                    // reads return this same wrapper.
                    prop.Value = prop.Thunk(value);
                }

                oldValue = newValue = prop.Value;
            }
            else
            {
                ErrorHandler.ThrowOnFailure(this.Inner.GetValue(name, out var value));
                oldValue = newValue = value;
            }

            this.subscribers.ForEach(delegate(uint _, IVsUIDataSourcePropertyChangeEvents subscriber)
            {
                subscriber.OnPropertyChanged(this, name, oldValue, newValue);
            });
        }

        private void OnInnerDisconnect()
        {
            this.Disconnect();
        }

        private void OnInnerPropertyChanged(string name, IVsUIObject pVarOld, IVsUIObject pVarNew)
        {
            IVsUIObject oldValue, newValue;
            Property prop;
            if (this.properties.TryGetValue(name, out prop))
            {
                // The raw values are wrapped separately for this event, so subscribers see thunked
                // data on both sides of the change.
                oldValue = prop.Thunk(pVarOld);
                newValue = prop.Thunk(pVarNew);

                // Clearing the cache makes the next GetValue or QueryValue build a fresh wrapper
                // from the inner source's current value.
                prop.Value = null;
            }
            else
            {
                oldValue = pVarOld;
                newValue = pVarNew;
            }

            OnAfterPropertyChanged(name, oldValue, newValue);

            this.subscribers.ForEach(delegate(uint _, IVsUIDataSourcePropertyChangeEvents subscriber)
            {
                subscriber.OnPropertyChanged(this, name, oldValue, newValue);
            });
        }

        /// <summary>
        /// Holds the cached wrapper for one thunked name, or null until it is built, together with
        /// the factory that builds a wrapper from an inner object.
        /// </summary>
        private class Property
        {
            public IVsUIObject Value;
            public Func<IVsUIObject, IVsUIObject> Thunk;

            public Property(
                IVsUIObject value,
                Func<IVsUIObject, IVsUIObject> thunk)
            {
                this.Value = value;
                this.Thunk = thunk;
            }
        }

        /// <summary>
        /// Presents an inner UI object with only its data transformed. Equality, type and format
        /// are answered by the inner object.
        /// </summary>
        private class ThunkedUIObject<T>
            : IVsUIObject where T : class
        {
            private readonly IVsUIObject inner;
            private readonly PropertyThunk<T> thunk;
            /// <summary>
            /// Caches the thunk's result. The thunk runs at most once per wrapper unless it returns
            /// null.
            /// </summary>
            private T data;
            public ThunkedUIObject(
                IVsUIObject inner,
                PropertyThunk<T> thunk)
            {
                this.inner = inner;
                this.thunk = thunk;
                this.data = null;
            }

            #region IVsUIObject Members

            public int Equals(IVsUIObject pOtherObject, out bool pfAreEqual)
            {
                return this.inner.Equals(pOtherObject, out pfAreEqual);
            }

            public int get_Type(out string pTypeName)
            {
                return this.inner.get_Type(out pTypeName);
            }

            public int get_Format(out uint pdwDataFormat)
            {
                return this.inner.get_Format(out pdwDataFormat);
            }

            /// <summary>
            /// On the first call, this reads the inner data, casts it to T, runs the thunk and
            /// caches the result. Later calls return the cache without touching the inner object.
            /// </summary>
            public int get_Data(out object pVar)
            {
                if (data == null)
                {
                    int success = this.inner.get_Data(out var value);
                    if(ErrorHandler.Failed(success))
                    {
                        pVar = null;
                        return success;
                    }

                    if (value == null)
                    {
                        // Null inner data is returned as null and not cached, so the inner data is
                        // read again on the next call.
                        pVar = null;
                        return VSConstants.S_OK;
                    }

                    try
                    {
                        // A value that is not a T raises InvalidCastException, which is logged
                        // here and turned into E_UNEXPECTED.
                        data = thunk((T)value);
                    }
                    catch (Exception ex)
                    {
                        PriveLix.Utils.Log.ReportException(ex);

                        pVar = null;
                        return VSConstants.E_UNEXPECTED;
                    }
                }

                pVar = data;
                return VSConstants.S_OK;
            }

            #endregion
        }

        /// <summary>
        /// This is the object actually subscribed to Inner. It forwards events to the owner and
        /// turns any exception into a logged E_UNEXPECTED, so failures go back to the inner source
        /// as an HRESULT.
        /// </summary>
        private class EventSink : IVsUIDataSourcePropertyChangeEvents
        {
            private readonly ThunkedUIDataSource owner;

            public EventSink(ThunkedUIDataSource owner)
            {
                this.owner = owner;
            }

            #region IVsUIDataSourcePropertyChangeEvents Members

            /// <summary>
            /// The inner source is going away, so the owner drops its thunks, its subscription and
            /// its own subscribers.
            /// </summary>
            public int Disconnect(IVsUISimpleDataSource pSource)
            {
                try
                {
                    this.owner.OnInnerDisconnect();
                    return VSConstants.S_OK;
                }
                catch (Exception exception)
                {
                    PriveLix.Utils.Log.ReportException(exception);
                    return VSConstants.E_UNEXPECTED;
                }
            }

            public int OnPropertyChanged(IVsUIDataSource pDataSource, string prop, IVsUIObject pVarOld, IVsUIObject pVarNew)
            {
                try
                {
                    this.owner.OnInnerPropertyChanged(prop, pVarOld, pVarNew);
                    return VSConstants.S_OK;
                }
                catch (Exception exception)
                {
                    PriveLix.Utils.Log.ReportException(exception);

                    return VSConstants.E_UNEXPECTED;
                }
            }

            #endregion
        }
    }
}
