// Stand-in for the WPF wizard control (Obrotro.Windows.Controls.PropertyEditors): plain classes that
// hold the pages, their buttons and actions, run the pages' update actions and select the first
// selectable page; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    public partial class WizardButton
    {
        public WizardButton()
        {
            IsVisible = true;
            IsEnabled = true;
        }

        public bool IsVisible { get; set; }
        public bool IsEnabled { get; set; }
        public string Text { get; set; }
    }

    public partial class PropertyEditorPage
    {
        public PropertyEditorPage()
        {
            IsSelectable = true;
        }

        public string Name { get; set; }
        public string InstructionText { get; set; }
        public bool IsSelectable { get; set; }
        public bool IsSelected { get; set; }
    }

    public partial class WizardPage : PropertyEditorPage
    {
        public WizardPage()
        {
            BackButton = new WizardButton();
            NextButton = new WizardButton();
            FinishButton = new WizardButton();
            CancelButton = new WizardButton();
        }

        public WizardButton BackButton { get; private set; }
        public WizardButton NextButton { get; private set; }
        public WizardButton FinishButton { get; private set; }
        public WizardButton CancelButton { get; private set; }

        /// <summary>Makes the page's content when the view shows the page.</summary>
        public Func<WizardPage, object> ContentFunc { get; set; }
        public Action<WizardPage> UpdateAction { get; set; }
        public Action<WizardPage> SelectedAction { get; set; }
        public Action<WizardPage> DeselectedAction { get; set; }
    }

    public partial class Wizard
    {
        private readonly List<PropertyEditorPage> pages = new List<PropertyEditorPage>();

        public Wizard()
        {
            FinishButton = new WizardButton();
        }

        public bool IsOrientationPaneVisible { get; set; }
        public WizardButton FinishButton { get; private set; }
        /// <summary>Asked when the user cancels; true lets the wizard close.</summary>
        public Func<Wizard, bool> CancelFunc { get; set; }
        public Func<Wizard, bool> FinishFunc { get; set; }

        public IList<PropertyEditorPage> Pages
        {
            get { return pages; }
        }

        public PropertyEditorPage CurrentPage { get; private set; }

        public void InitializePages(IEnumerable<PropertyEditorPage> newPages)
        {
            pages.Clear();
            pages.AddRange(newPages);
        }

        /// <summary>Updates the pages and selects the first one that can be selected.</summary>
        public void Start()
        {
            Update();
            var first = pages.FirstOrDefault(page => page.IsSelectable);
            if (first != null)
            {
                first.IsSelected = true;
                CurrentPage = first;
                var wizardPage = first as WizardPage;
                if (wizardPage != null && wizardPage.SelectedAction != null)
                {
                    wizardPage.SelectedAction(wizardPage);
                }
            }
        }

        /// <summary>Runs every page's update action.</summary>
        public void Update()
        {
            foreach (var page in pages.OfType<WizardPage>().ToList())
            {
                if (page.UpdateAction != null)
                {
                    page.UpdateAction(page);
                }
            }
        }
    }
}
