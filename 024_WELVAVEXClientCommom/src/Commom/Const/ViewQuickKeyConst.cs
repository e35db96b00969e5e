using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.Commom.Const
{
    /// <summary>
    /// The order and command input screens' quick keys (F1, F2, as their titles show them): each
    /// open screen takes the first free one and hands it back when it closes; with none free it
    /// gets null (no key).
    /// </summary>
    public partial class ViewQuickKeyConst
    {
        public static global::WELVAVEX.Client.Commom.Const.ViewQuickKeyConst Instance { get; set; } = new global::WELVAVEX.Client.Commom.Const.ViewQuickKeyConst();

        private readonly Key[] _keys;
        private readonly HashSet<Key> _taken = new HashSet<Key>();

        public ViewQuickKeyConst() : this(Key.F1, Key.F2)
        {
        }

        protected ViewQuickKeyConst(params Key[] keys)
        {
            _keys = keys;
        }

        public global::WELVAVEX.Client.Commom.Const.ViewQuickKeyModel GetNewQuickKey()
        {
            lock (_taken)
            {
                foreach (Key key in _keys.Where(k => !_taken.Contains(k)))
                {
                    _taken.Add(key);
                    return new ViewQuickKeyModel { Quick = key };
                }
                return null;
            }
        }

        public void UnRegister(global::System.Windows.Input.Key quickKey)
        {
            lock (_taken)
            {
                _taken.Remove(quickKey);
            }
        }
    }
}
