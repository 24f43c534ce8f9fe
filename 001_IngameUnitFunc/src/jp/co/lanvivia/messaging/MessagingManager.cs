/*
 * Defines a MonoBehaviour base for native messaging setup and registration, reached through a
 * lazily found or created singleton. Subclasses implement setup, availability and enabling, and
 * outcomes come back through the protected FromNative methods, which raise OnSetupResult,
 * OnRegisterResult or OnUnRegisterResult with true or false. The instance persists across scene
 * loads.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;

namespace jp.co.lanvivia.messaging
{
    public abstract class MessagingManager : MonoBehaviour
    {
        private static MessagingManager instance;

        public abstract void SetupMessaging(string xipAppId, bool development);

        //登録状況を返す
        public abstract bool IsAvailable();
        public abstract void SetEnable(bool b);

        public virtual event Action<bool> OnSetupResult
        {
            // Add and remove lock on the instance, so concurrent subscriptions do not lose
            // handlers; raising the events below takes no lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.onSetupResult += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.onSetupResult -= value;
            }
        }
        public virtual event Action<bool> OnRegisterResult
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.onRegisterResult += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.onRegisterResult -= value;
            }
        }
        public virtual event Action<bool> OnUnRegisterResult
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.onUnRegisterResult += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.onUnRegisterResult -= value;
            }
        }

        public static MessagingManager Instance
        {
            get
            {
                // On first access, looks for an existing MessagingManagerGooglePlay component and
                // otherwise creates a GameObject named "MessagingManager" carrying one; this
                // getter creates no other subclass.
                if (instance == null)
                {
                    Action<Type> action = delegate (Type type)
                    {
                        if ((instance = (MessagingManager)UnityEngine.Object.FindObjectOfType(type)) == null)
                        {
                            instance = new GameObject("MessagingManager").AddComponent(type) as MessagingManager;
                        }
                    };
                    action(typeof(MessagingManagerGooglePlay));
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            // Keeps the object alive across scene loads so the instance and its subscribers
            // survive.
            UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        }

        /// <summary>
        /// The string argument is ignored; each pair maps success and failure onto true and false
        /// for the matching event.
        /// </summary>
        protected virtual void OnSetupSucceedFromNative(string param)
        {
            this.InvokeOnSetupResult(true);
        }
        protected virtual void OnSetupFailedFromNative(string param)
        {
            this.InvokeOnSetupResult(false);
        }
        protected virtual void OnRegisterSucceedFromNative(string param)
        {
            this.InvokeOnRegisterResult(true);
        }
        protected virtual void OnRegisterFailedFromNative(string param)
        {
            this.InvokeOnRegisterResult(false);
        }
        protected virtual void OnUnRegisterSucceedFromNative(string param)
        {
            this.InvokeOnUnRegisterResult(true);
        }
        protected virtual void OnUnRegisterFailedFromNative(string param)
        {
            this.InvokeOnUnRegisterResult(false);
        }

        protected virtual void InvokeOnSetupResult(bool result)
        {
            // Raises nothing when no handler is subscribed; an exception from a handler propagates
            // to the caller.
            if (this.onSetupResult != null)
            {
                this.onSetupResult(result);
            }
        }
        protected virtual void InvokeOnRegisterResult(bool result)
        {
            if (this.onRegisterResult != null)
            {
                this.onRegisterResult(result);
            }
        }
        protected virtual void InvokeOnUnRegisterResult(bool result)
        {
            if (this.onUnRegisterResult != null)
            {
                this.onUnRegisterResult(result);
            }
        }

        /// <summary>
        /// Backing delegates for the three custom events above.
        /// </summary>
        private Action<bool> onSetupResult;
        private Action<bool> onRegisterResult;
        private Action<bool> onUnRegisterResult;
    }
}
