/*
 * Base for command bindings: Bind looks up a delegate with FindCommand for Path, Unbind drops it,
 * and the InvokeCommand overloads call it through DynamicInvoke or do nothing while none is bound.
 */
using Assets.Views.Common.Binding.Core;
using System;

namespace Assets.Views.Common.Binding.Commands
{
    public class NguiCommandBinding : NguiBinding
    {
        private Delegate _command;

        protected bool Binded
        {
            get { return _command != null; }
        }

        protected override void Unbind()
        {
            _command = null;
        }

        protected override void Bind()
        {
            _command = FindCommand(Path);
        }

        public void InvokeCommand()
        {
            if (_command != null)
            {
                _command.DynamicInvoke();
            }
        }

        /// <summary>
        /// Arguments reach DynamicInvoke as given, so their count and types must match the bound
        /// delegate's parameters.
        /// </summary>
        public void InvokeCommand(params object[] args)
        {
            if (_command != null)
            {
                _command.DynamicInvoke(args);
            }
        }
    }
}
