/*
 * Keeps a one-to-one map from view model types to dialog types. Register adds a pair and rejects
 * repeats, Resolve looks a type up, and Clear and Count act on the whole map.
 */
using System;
using System.Collections.Generic;

namespace Core
{
  internal class DialogTypeRegistry {
    private readonly Dictionary<Type, Type> _map;

    internal DialogTypeRegistry() {
      this._map = new Dictionary<Type, Type>();
    }

    internal void Register(Type viewModelType, Type dialogType) {
      if (viewModelType == null) {
        throw new ArgumentNullException(EmbeddedStrings.ReadString(29664));
      }
      if (dialogType == null) {
        throw new ArgumentNullException("dialogType");
      }
      // Registering the same view model type twice throws instead of overwriting the entry, so
      // callers should Resolve the type first.
      if (this._map.ContainsKey(viewModelType)) {
        throw new ArgumentException(EmbeddedStrings.ReadString(29691) + viewModelType, EmbeddedStrings.ReadString(29664));
      }
      this._map.Add(viewModelType, dialogType);
    }

    internal Type Resolve(Type viewModelType) {
      if (viewModelType == null) {
        throw new ArgumentNullException(EmbeddedStrings.ReadString(29664));
      }
      Type dialogType;
      // On a miss, TryGetValue leaves dialogType null, so Resolve returns null for an unregistered
      // type rather than throwing.
      this._map.TryGetValue(viewModelType, out dialogType);
      return dialogType;
    }

    internal void Clear() {
      this._map.Clear();
    }

    internal int Count {
      get { return this._map.Count; }
    }
  }
}
