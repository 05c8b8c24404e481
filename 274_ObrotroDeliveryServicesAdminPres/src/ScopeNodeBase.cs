/*
 * Abstract MMC scope node that lets callers replace its actions, attach a typed form view as the
 * default view, and share one process-wide stack of modal forms. The stack is static, so every
 * node sees the same list. ShowWizard in WizardControllerBase pushes its host with AddModalWindow
 * before showing it and removes it in a finally block. That keeps ParentModalWindow pointing at
 * the newest open form and GrandparentModalWindow at the one below it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Microsoft.ManagementConsole;

using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation
{
    public abstract class ScopeNodeBase : ScopeNode
    {
        #region Private Static Members
        /// <summary>
        /// Used as a stack: the last element is the most recently added form.
        /// </summary>
        private static readonly List<Form> ModalHosts = new List<Form>();
        private static readonly object SynchronizationObject = new object();
        #endregion

        #region Con+Destructors
        protected ScopeNodeBase(bool hideExpandIcon) : base(hideExpandIcon) {}
        #endregion

        #region Public Interface
        public void SetActions(ActionsPaneItem[] items)
        {
            // Set root select results actions
            lock (SynchronizationObject)
            {
                // Clearing first makes each call a replacement; a null array leaves the node with
                // no actions.
                ActionsPaneItems.Clear();

                if (items != null)
                {
                    ActionsPaneItems.AddRange(items);
                }
            }
        }
        #endregion

		// FXCop tells us to suppress this as it creates new objects
		// However, ViewDescriptions takes ownership of the object - so it does get disposed 
        [SuppressMessage(Obrotro.ExtendedDiagnostics.Tokens.FxCopRules.MicrosoftUsageCategory, Obrotro.ExtendedDiagnostics.Tokens.FxCopRules.DisposeObjectsBeforeLosingScopeRule,
            Justification = Obrotro.ExtendedDiagnostics.Tokens.FxCopRules.ObjectOwnershipTransferedJustification)]
        protected FormViewDescription AttachTypedFormViewDescription<TC, TV>(string displayName)
            where TC : UserControl, IFormViewControl
            where TV : FormView
        {
            FormViewDescription formViewDescription = new FormViewDescription
                                                          {
                                                              DisplayName = displayName,
                                                              ControlType = typeof(TC),
                                                              ViewType = typeof(TV)
                                                          };
            this.ViewDescriptions.Add(formViewDescription);
            // Resets the default to the first description, which is the one just added only if the
            // collection was empty before.
            this.ViewDescriptions.DefaultIndex = 0;
            return formViewDescription;
        }

        internal static void AddModalWindow(Form modalWindow)
        {
            // There is no duplicate check, so adding the same form twice leaves two entries.
            ModalHosts.Add(modalWindow);
            Logger.TraceInfo("ScopeNodeBase.AddModalWindow: Added {0}; count is now {1}", modalWindow.Text, ModalHosts.Count);
        }

        internal static void RemoveModalWindow(Form modalWindow)
        {
            // List.Remove drops only the first matching entry and does nothing if the form is
            // absent; the count is traced either way.
            ModalHosts.Remove(modalWindow);
            Logger.TraceInfo("ScopeNodeBase.RemoveModalWindow: Removed {0}; count is now {1}", modalWindow.Text, ModalHosts.Count);
        }

        public static Form ParentModalWindow
        {
            get
            {
                // With forms [A, B] this returns B; with none it returns null.
                return ModalHosts.Count == 0 ? null : ModalHosts[ModalHosts.Count - 1];
            }
        }

        internal static Form GrandparentModalWindow
        {
            get
            {
                // With [A, B] this returns A; fewer than two entries give null.
                return ModalHosts.Count < 2 ? null : ModalHosts[ModalHosts.Count - 2];
            }
        }
    }
}
