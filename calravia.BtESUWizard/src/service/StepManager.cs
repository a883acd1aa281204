/*
 * Holds the wizard's pages as a list, with an index of the current page. The constructor builds
 * the pages from WizardParameter.ConnType, hides them all and marks the first one. The index
 * starts at -1, so the first Next only moves it to 0 and validates nothing. Next and Prev hide the
 * page being left; nothing here makes a page visible. Dispose uninitializes and disposes every
 * page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using calravia.BtESUWizard.parameters;
using calravia.BtESUWizard.steps;

namespace calravia.BtESUWizard.service
{
    /// <summary>
    /// The wizard's pages in order. Each stays hidden until reached; Next validates the current
    /// page first and stays on it when that fails.
    /// </summary>
    public class StepManager : IDisposable
    {
        private readonly List<Control> _steps = new List<Control>();
        private int _current = -1;

        public StepManager()
        {
            // The Ethernet page is added only for Ethernet connections, so the list holds one or
            // two pages.
            if (WizardParameter.ConnType == SupportedProtocol.Ethernet)
            {
                _steps.Add(new StepEthernet(this));
            }
            _steps.Add(new StepDataTransfer(this));
            _steps.ForEach(s => s.Visible = false);
            ((IStep)_steps[0]).SetFirst(true);
        }

        public IEnumerable<Control> StepList
        {
            get { return _steps; }
        }

        public Control CurrentStep
        {
            // Before the first Next the index is -1, and Max clamps it so the first page is
            // returned.
            get { return _steps[Math.Max(_current, 0)]; }
        }

        public IStep CurrentIStep
        {
            get { return (IStep)CurrentStep; }
        }

        public void Next()
        {
            if (_current >= 0)
            {
                // On the last page, or when Validate fails, the index stays where it is.
                if (_current == _steps.Count - 1 || !CurrentIStep.Validate())
                {
                    return;
                }
                CurrentStep.Visible = false;
            }
            _current++;
        }

        public void Prev()
        {
            if (_current > 0)
            {
                CurrentStep.Visible = false;
                _current--;
            }
        }

        public void Dispose()
        {
            foreach (Control step in _steps)
            {
                ((IStep)step).UnInit();
                ((IDisposable)step).Dispose();
            }
        }
    }
}
