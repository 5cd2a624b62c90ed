/*
 * Edits a list of custom series expressions and delegates creating, importing, removing and saving
 * them to a presenter obtained through Reinitialize. The presenter pushes data in through
 * PopulateExpressionList and PopulateGraphDataList. Each UI handler runs through Link, so Link and
 * Reinitialize must be set up before the user interacts with the dialog. The edit fields mirror
 * _selectedSeries. Before the selection changes, is created or imported, or the dialog closes,
 * PromptToSaveChanges compares the fields against that series and offers to store the differences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.UI.Controls.Properties;
using EvraRen.UI.Panels;
using EvraRen.UI.Properties;
using EvraRen.Utilities;
using EvraRen.Presenter.Base;

namespace EvraRen.UI.Dialogs
{
    public partial class CustomSeriesDialog : Form, ICustomSeriesView 
    {
        /// <summary>
        /// Assigned only in Reinitialize. Every handler that reads Presenter.Value would fail on a
        /// null field, so Reinitialize has to run before the dialog is shown.
        /// </summary>
        private Lazy<CustomSeriesPresenter> Presenter;

        /// <summary>
        /// The series whose values fill the name, expression, unit and category fields, or null
        /// when nothing is selected. CheckExpressionChanged measures unsaved edits against it.
        /// </summary>
        private ValueExpression _selectedSeries;
        /// <summary>
        /// True only while UpdateSeriesCheckedState writes check marks. It lets
        /// ActiveSeries_ItemCheck accept a programmatic Indeterminate state instead of pinning it.
        /// </summary>
        private bool _updatingCheckedState;

        public CustomSeriesDialog()
        {
            InitializeComponent();

            // When DesignMode is true, the remaining setup is skipped because it needs
            // registration and enum data.
            if (DesignMode) return;

            Icon = RegistrationManager.Instance.CurrentMapper.GraphIcon;

            _unitCmb.DataSource = Enum.GetValues(typeof(GraphPhysicalUnit));
            UnitCmb_SelectedIndexChanged(this, EventArgs.Empty);

            // Setup the file dialog
            var dlgPaths = new AppFilePaths(RegistrationManager.Instance.CurrentMapper);
            _openFileDialog.DefaultExt = dlgPaths.ExpressionsFileExtension;

            // Registered last so that the data-source assignments above do not fire the dialog's
            // handlers during construction.
            RegisterEventHandlers();
        }

        #region IModalDialog
        public EnhancedDialogResult ShowModal()
        {
            // The cast converts by underlying numeric value, so each DialogResult maps to the
            // EnhancedDialogResult member with the same number.
            return (EnhancedDialogResult)this.ShowDialog();
        }
        #endregion IModalDialog

        #region IWindowView

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<CustomSeriesPresenter>();
        }

        public void ReleaseResources()
        {
        }
        #endregion IWindowView

        #region ICustomSeriesView
        public void PopulateExpressionList(IList<ValueExpression> exprs)
        {
            // Check marks in a CheckedListBox are not part of the data binding, so they are
            // reapplied from each series after the rebind.
            _activeSeriesList.DataSource = exprs;
            Link.RunBlocking(() =>
                {
                    UpdateSeriesCheckedState();
                    UpdateUiStatus();
                });
        }

        public void PopulateGraphDataList(GraphDataUnitBase[] graphData)
        {
            Link.RunBlocking(() =>
            {
                _graphDataList.DataSource = graphData;
            });
        }
        #endregion ICustomSeriesView

        /// <summary>
        /// Registers the event handlers that update the presenter.
        /// </summary>
        private void RegisterEventHandlers()
        {
            // Form.KeyPreview is enabled in the designer, so Escape reaches this handler even when
            // a child control has focus. Setting DialogResult on a modal form closes it.
            this.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                {
                    DialogResult = DialogResult.Cancel;
                }
            };
            _activeSeriesList.ItemCheck += ActiveSeries_ItemCheck;
            
            _activeSeriesList.SelectedIndexChanged += ActiveSeries_SelectedIndexChanged;
            _createBtn.Click += CreateBtn_Click;
            _importBtn.Click += ImportBtn_Click;
            _deleteBtn.Click += DeleteBtn_Click;
            _validateAndSaveBtn.Click += ValidateAndSaveBtn_Click;
            _graphDataList.DoubleClick += GraphDataList_DoubleClick;
            _variableList.DoubleClick += VariableList_DoubleClick;
            _isReferenceBtn.CheckedChanged += IsSomething_CheckedChanged;
            _isDeformedBtn.CheckedChanged += IsSomething_CheckedChanged;
            _isPreviousBtn.CheckedChanged += IsSomething_CheckedChanged;
            // The name is revalidated on every keystroke, so an invalid name locks navigation
            // immediately.
            _nameTxt.TextChanged += (s, e) => Link.RunEventHandler(ValidateExpressionName); 
            _expressionTxt.TextChanged += (s, e) => Link.RunEventHandler(() =>
            {
                // Any edit invalidates the previous successful validation, so its check mark is
                // hidden.
                _validCheckMark.Visible = false;
            });
            _calculatorPanel.CalculatorClick += CalculatorPanel_CalculatorClick;
            _calculatorPanel.UndoClick += (s, e) => _expressionTxt.Undo(); 
            _variableBtn.CheckedChanged += VariableBtn_CheckedChanged;
            _unitCmb.SelectedIndexChanged += UnitCmb_SelectedIndexChanged;
            FormClosing += CustomSeriesDialog_FormClosing;
        }

        /// <summary>
        /// Enables or disables the dialog controls depending on the whether any series
        /// are present.
        /// </summary>
        private void UpdateUiStatus()
        {
            // Create, import, close and the variable list are left out here, so a new series can
            // still be added when the list is empty.
            var anySeriesExists = _activeSeriesList.Items.Count > 0;
            _deleteBtn.Enabled = anySeriesExists;
            _validateAndSaveBtn.Enabled = anySeriesExists;
            _nameTxt.Enabled = anySeriesExists;
            _isReferenceBtn.Enabled = anySeriesExists;
            _isDeformedBtn.Enabled = anySeriesExists;
            _isPreviousBtn.Enabled = anySeriesExists;
            _graphDataList.Enabled = anySeriesExists;
            _expressionTxt.Enabled = anySeriesExists;
            _unitCmb.Enabled = anySeriesExists;
            _categoryCmb.Enabled = anySeriesExists;
            _calculatorPanel.Enabled = anySeriesExists;
        }

        /// <summary>
        /// Walks from idx over characters that may belong to an expression token and returns the
        /// token boundary. Going forwards, it returns the exclusive end. Going backwards, it starts
        /// at idx-1 and returns the first token index. The walk stops at '-', '.', a character that
        /// fails the token test, an unmatched '(' or '[' when going backwards, or an unmatched ')'
        /// or ']' when going forwards. For example, with text "(ab", idx 3 and backwards, if a and
        /// b pass the test, the walk visits 2, 1 and 0, stops at '(' and returns 1.
        /// </summary>
        private int SkipTokenSymbolsAtTextIndex(string text, int idx, bool backwards)
        {
            var openParen = 0;
            var openBracket = 0;
            if (backwards)
            {
                --idx;
            }

            while (idx >= 0 && idx < text.Length)
            {
                if (text[idx] == '(') ++openParen;
                else if (text[idx] == ')') --openParen;

                if (text[idx] == '[') ++openBracket;
                else if (text[idx] == ']') --openBracket;

                // Break if we've switch paren/brackets direction (done or invalid statement)
                if ((backwards && openParen > 0) || (!backwards && openParen < 0) || (backwards && openBracket > 0) ||
                    (!backwards && openBracket < 0))
                {
                    break;
                }

                // Break if a character outside our valid token range
                if (text[idx] == '-' || text[idx] == '.' || 
                    (!text[idx].IsFileSystemValidChar() &&
                     text[idx] != '$' && text[idx] != '#' && text[idx] != '&' &&
                     text[idx] != '@' && text[idx] != ','))
                {
                    break;
                }

                if (backwards) --idx;
                else ++idx;
            }
            // Restore to invalid character boundary
            if (backwards && idx < text.Length) ++idx;
            return idx;
        }

        /// <summary>
        /// Expands the edited text selection to encompass tokens partially selected.
        /// </summary>
        private void ExpandEditedExpressionTextSelection()
        {
            var text = _expressionTxt.Text;

            var start = _expressionTxt.SelectionStart;
            var end = _expressionTxt.SelectionStart + _expressionTxt.SelectionLength;

            start = SkipTokenSymbolsAtTextIndex(text, start, true);
            end = SkipTokenSymbolsAtTextIndex(text, end, false);

            // If the widened span is empty or only whitespace, the selection is left unchanged.
            // This covers an empty box, where both bounds are 0.
            if (!string.IsNullOrWhiteSpace(text.Substring(start, end - start)))
            {
                _expressionTxt.SelectionStart = start;
                _expressionTxt.SelectionLength = end - start;
            }
        }

        /// <summary>
        /// Surrounds the token with the proper delimiters highlighted in the UI.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private string EscapeToken(string token)
        {
            // The radio buttons are mutually exclusive, so the delimiter is '$' for reference, '#'
            // for deformed, and '&' otherwise, which is the "previous" option. For example, "N"
            // becomes "#N#" when deformed is checked.
            var delimiterChar = _isReferenceBtn.Checked ? '$' 
                              : _isDeformedBtn.Checked ? '#' 
                              : '&';
            return delimiterChar + token + delimiterChar;
        }

        /// <summary>
        /// Returns false if the expression has not changed, and true 
        /// if either the name/expression have changed.
        /// </summary>
        /// <param name="expressionWasEmpty">True if the previous expression was empty</param>
        /// <returns></returns>
        private bool CheckExpressionChanged(out bool expressionWasEmpty)
        {
            // expressionWasEmpty is set before any comparison returns true, so it is valid
            // whenever the method reports a change. With no selected series it stays false and
            // nothing is reported.
            expressionWasEmpty = false;
            if (_selectedSeries == null) return false;
            if (string.IsNullOrEmpty(_selectedSeries.ExprStr)) expressionWasEmpty = true;
            if (_selectedSeries.Name != _nameTxt.Text || 
                _selectedSeries.ExprStr != _expressionTxt.Text) return true;
            if (_selectedSeries.IsVariable != _variableBtn.Checked) return true;
            if (_selectedSeries.Unit != (GraphPhysicalUnit)_unitCmb.SelectedItem) return true;
            if (_selectedSeries.Category != (GraphDataCategoryType)_categoryCmb.SelectedItem) return true;
            return false;
        }

        /// <summary>
        /// Prompts the user to save their unsaved custom series.
        /// </summary>
        private void PromptToSaveChanges()
        {
            bool expressionWasEmpty;
            if (CheckExpressionChanged(out expressionWasEmpty))
            {
                // A series whose stored expression is empty, such as one just created, is saved
                // without asking. Otherwise the user confirms the save with Yes.
                if (expressionWasEmpty || MessageBox.Show(UiStrings.saveCustomSeries, UiStrings.saveCustomSeriesCaption,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    Presenter.Value.UpdateExpression(_selectedSeries, _nameTxt.Text, _expressionTxt.Text, _variableBtn.Checked,
                        (GraphPhysicalUnit) _unitCmb.SelectedItem, (GraphDataCategoryType)_categoryCmb.SelectedItem);
                }
            }           
        }

        /// <summary>
        /// Updates the dialog to reflect the currently selected expression.
        /// </summary>
        /// <param name="series"></param>
        private void UpdateSelectedSeries(ValueExpression series)
        {
            Link.RunBlocking(delegate
            {
                // Rebinding to the presenter's current list picks up additions and removals made
                // before this call.
                var allExprs = Presenter.Value.CustomSeries;
                _activeSeriesList.DataSource = allExprs;
                _selectedSeries = series;
                _activeSeriesList.SelectedItem = _selectedSeries;
                // The series being edited is excluded, so double-clicking the variable list cannot
                // insert a reference to itself.
                _variableList.DataSource = allExprs.Where(item => item.IsVariable && !ReferenceEquals(item, series)).ToArray();
                // With a null series the edit fields keep their previous contents. UpdateUiStatus
                // is what disables them.
                if (_selectedSeries != null)
                {
                    _nameTxt.Text = series.Name;
                    _expressionTxt.Text = series.ExprStr;
                    // Checking either button raises VariableBtn_CheckedChanged, which sets whether
                    // the variable list, unit and category are enabled.
                    if (series.IsVariable) _variableBtn.Checked = true;
                    else _graphDataSeriesBtn.Checked = true;
                    // The unit has to be set before the category. Changing the unit rebinds
                    // _categoryCmb through UnitCmb_SelectedIndexChanged, which would discard an
                    // earlier category choice.
                    _unitCmb.SelectedItem = series.Unit;
                    _categoryCmb.SelectedItem = series.Category;
                }
                // Callers that want the mark visible, such as ValidateAndSaveBtn_Click, show it
                // after this method returns.
                _validCheckMark.Visible = false;
                UpdateSeriesCheckedState();
            });
        }

        /// <summary>
        /// Updates the checked state of items in the expression series list from the presenter.
        /// </summary>
        private void UpdateSeriesCheckedState()
        {
            _updatingCheckedState = true;
            for (int i = 0; i < _activeSeriesList.Items.Count; ++i)
            {
                var series = (ValueExpression)_activeSeriesList.Items[i];
                if(series.IsVariable)
                {
                    // Variables have no active state of their own, so they are shown as
                    // Indeterminate rather than checked or unchecked.
                    _activeSeriesList.SetItemCheckState(i, CheckState.Indeterminate);
                }
                else
                {
                    _activeSeriesList.SetItemChecked(i, series.IsActive);
                }
            }
            _updatingCheckedState = false;
        }

        /// <summary>
        /// Validates that the selected expression name is a valid filename.
        /// </summary>
        private void ValidateExpressionName()
        {
            // While the name box is disabled, which happens when no series exists, the name is
            // treated as valid. An empty message clears the ErrorProvider icon.
            var validFilename = !_nameTxt.Enabled || _nameTxt.Text.IsFileSystemValidName();
            _errorProvider.SetError(_nameTxt, validFilename ? string.Empty : string.Format(UiControlsStrings.nameChangedErrorStr, _nameTxt.Text));

            // An invalid name disables every control that would switch series or close the dialog,
            // and it sets VetoWindowClose. The user must fix the name before anything else is
            // saved or selected.
            _activeSeriesList.Enabled = validFilename;
            _createBtn.Enabled = validFilename;
            _importBtn.Enabled = validFilename;
            _deleteBtn.Enabled = validFilename;
            _validateAndSaveBtn.Enabled = validFilename;
            _closeBtn.Enabled = validFilename;
            VetoWindowClose = !validFilename;
        }

        #region UI Event Handlers
        private void ActiveSeries_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Variables stay indeterminate unless the checked states
            // are being updated
            if (!_updatingCheckedState && e.CurrentValue == CheckState.Indeterminate)
            {
                e.NewValue = CheckState.Indeterminate;
            }
            else
            {
                Link.RunEventHandler(() =>
                {
                    ((ValueExpression)_activeSeriesList.Items[e.Index]).IsActive = e.NewValue == CheckState.Checked;
                });
            }
        }

        private void ActiveSeries_SelectedIndexChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                // The prompt runs while _selectedSeries still refers to the previously shown
                // series, so its unsaved edits are compared and saved before the fields are
                // overwritten.
                PromptToSaveChanges();
                UpdateSelectedSeries((ValueExpression)_activeSeriesList.SelectedItem);
            });
        }

        private void CreateBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                PromptToSaveChanges();
                var series = Presenter.Value.AddExpression("Default");
                UpdateSelectedSeries(series);
                UpdateUiStatus();
            });
        }

        private void ImportBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                PromptToSaveChanges();
                if (_openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    var series = Presenter.Value.ImportExpression(_openFileDialog.FileName);
                    UpdateSelectedSeries(series);
                    UpdateUiStatus();
                }
            });
        }

        private void DeleteBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                if (_selectedSeries != null)
                {
                    // The index is captured before removal. Afterwards the item now at that index
                    // is selected, or the new last item if the deleted one was last. For example,
                    // deleting index 2 of 3 leaves a count of 2, so idx becomes 1. If nothing was
                    // removed, the count is unchanged and the same index is reselected.
                    int idx = _activeSeriesList.SelectedIndex;
                    Presenter.Value.RemoveExpressionWithConfirmation(_selectedSeries);
                    if (Presenter.Value.CustomSeries.Count > 0)
                    {
                        if (idx == Presenter.Value.CustomSeries.Count)
                        {
                            --idx;
                        }
                        UpdateSelectedSeries(Presenter.Value.CustomSeries[idx]);
                    }
                    else
                    {
                        UpdateSelectedSeries(null);
                        // The list is now empty, so the edit controls are disabled.
                        UpdateUiStatus();
                    }
                }
            });
        }

        private void ValidateAndSaveBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                bool success = Presenter.Value.UpdateExpression(_selectedSeries, _nameTxt.Text, _expressionTxt.Text, _variableBtn.Checked,
                   (GraphPhysicalUnit)_unitCmb.SelectedItem, (GraphDataCategoryType)_categoryCmb.SelectedItem);
                // The fields are refreshed from the stored series before the mark is shown,
                // because UpdateSelectedSeries hides it.
                UpdateSelectedSeries(_selectedSeries);
                if (success) _validCheckMark.Visible = true;
            });
        }

        private void GraphDataList_DoubleClick(object sender, EventArgs e)
        {
            if (_graphDataList.SelectedItem == null) return;
            Link.RunEventHandler(() =>
            {
                var gd = (GraphDataUnitBase)_graphDataList.SelectedItem;
                var seriesId = gd.SeriesIdentifier;
                string text = string.Empty;
                // In "previous" mode the token starts with the initial value and a comma.
                if (_isPreviousBtn.Checked)
                {
                    text += _initValueNum.Value.ToStringWithPoint();
                    text += ",";
                }
                // A renamed series is referenced by its trimmed display name. Otherwise the token
                // is built from the identifier's parts.
                if (seriesId.OriginalName != gd.SeriesName)
                {
                    text += gd.SeriesName.Trim();
                }
                else
                {
                    // A primitive gives name and value type joined by a comma, then the selector
                    // and its descriptor only when they are present. For example, with no selector
                    // and deformed checked, the pasted text is "#N,V#".
                    if (seriesId is PrimitiveGraphDataSeriesIdentifier)
                    {
                        var prim = (PrimitiveGraphDataSeriesIdentifier)seriesId;
                        text += prim.PrimitiveName;
                        text += ",";
                        text += prim.ValueType;
                        if (prim.SelectorType != GraphDataSelectorType.None)
                        {
                            text += ",";
                            text += prim.SelectorType;
                            if (!string.IsNullOrEmpty(prim.SelectorDescriptor))
                            {
                                text += ",";
                                text += prim.SelectorDescriptor;
                            }
                        }
                    }
                    if (seriesId is MeasuredGraphDataSeriesIdentifier)
                    {
                        var measured = (MeasuredGraphDataSeriesIdentifier)seriesId;
                        text += measured.Type;
                    }
                }
                // Paste replaces any current selection in the expression box with the delimited
                // token.
                _expressionTxt.Paste(EscapeToken(text));
            });
        }

        private void VariableList_DoubleClick(object sender, EventArgs e)
        {
            if (_variableList.SelectedItem == null) return;
            Link.RunEventHandler(() =>
            {
                var ve = (ValueExpression)_variableList.SelectedItem;
                // Variable references always use '@' delimiters, regardless of the reference,
                // deformed or previous choice.
                string text = "@" + ve.Name + "@";
                _expressionTxt.Paste(text);
            });
        }

        private void IsSomething_CheckedChanged(object sender, EventArgs e)
        {
            // The initial-value box is used only when the "previous" option builds a token, so it
            // is enabled only for that choice.
            _initValueNum.Enabled = _isPreviousBtn.Checked;
        }

        /// <summary>
        /// Inserts the selected constant/operation/function into the expression edit box.
        /// </summary>
        private void CalculatorPanel_CalculatorClick(object sender, CalculatorClickEventArgs e)
        {
            switch (e.TokenType)
            {
                case CalculatorTokenType.Constant:
                    _expressionTxt.Paste(e.TokenString);
                    break;
                case CalculatorTokenType.Operation:
                    // The selection is widened to the whole token under the caret and then
                    // replaced by itself followed by the operator. The operator therefore lands
                    // after the complete token, not in the middle of it.
                    ExpandEditedExpressionTextSelection();
                    _expressionTxt.Paste(_expressionTxt.SelectedText + e.TokenString);
                    break;
                case CalculatorTokenType.Function:
                    ExpandEditedExpressionTextSelection();
                    // The widened selection becomes the function's argument, so "#a#" selected
                    // with token "sin" becomes "sin(#a#)". With nothing selectable, the result is
                    // "sin()".
                    _expressionTxt.Paste(e.TokenString + "(" + _expressionTxt.SelectedText + ")");
                    break;
            }
        }

        private void VariableBtn_CheckedChanged(object sender, EventArgs e)
        {
            // UpdateUiStatus also writes Enabled on the unit and category boxes, so whichever of
            // the two methods runs last decides their state.
            _variableList.Enabled = !_variableBtn.Checked;
            _unitCmb.Enabled = !_variableBtn.Checked;
            _categoryCmb.Enabled = !_variableBtn.Checked;
        }

        private void UnitCmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            var physicalUnit = (GraphPhysicalUnit)_unitCmb.SelectedItem;
            // The dictionary indexer throws for a unit without an entry, so every
            // GraphPhysicalUnit value needs a mapping. The categories offered are the enum members
            // whose flags are contained in that unit's mask.
            var availableCategories = CategorizedGraphPhysicalUnit.PhysicalUnitToCategories[physicalUnit];
            var categories = Enum.GetValues(typeof (GraphDataCategoryType)).OfType<GraphDataCategoryType>()
                .Where(item => availableCategories.HasFlag(item)).ToList();
            _categoryCmb.DataSource = categories;
        }

        /// <summary>
        /// Prevents the save prompt from continuously showing if the name is
        /// invalid, and gives the user a chance to fix it if so.
        /// </summary>
        private void CustomSeriesDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                // The name is validated first. When VetoWindowClose is set, the save prompt is
                // skipped, so an invalid name is never passed to the presenter.
                ValidateExpressionName();
                if (VetoWindowClose) return;
                PromptToSaveChanges();
            });
        }
        #endregion
    }
}
