/*
 * A WPF control that copies a file between a device's GenICam file-access nodes and a local disk
 * file, in either direction. Connect looks up the file nodes by name, fails when the essential
 * ones are missing, binds the file-selector combo box, and hooks TLParamsLocked so the control is
 * disabled while that value is 1. Every device step follows one pattern: pick an entry on
 * FileOperationSelector (and FileOpenMode when opening), run FileOperationExecute, then check that
 * FileOperationStatus reads "success". Both transfer handlers open the selected file, widen
 * FileAccessLength to the buffer register's length when possible, reset the offset to zero, move
 * the data in chunks, and close the file.
 */
using SpinnakerNET.GenApi;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Visibility = System.Windows.Visibility;


namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Interaction logic for FileAccessControl.xaml
    /// </summary>
    public partial class FileAccessControl : BaseClass
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(FileAccessControl));
        /// <summary>
        /// GenICam feature names that Connect resolves against the node map.
        /// </summary>
        private const string _fileSelectorNodeName = "FileSelector";
        private const string _fileOpenModeNodeName = "FileOpenMode";
        private const string _fileAccessOffsetNodeName = "FileAccessOffset";
        private const string _fileAccessLengthNodeName = "FileAccessLength";
        private const string _fileOperationStatusNodeName = "FileOperationStatus";
        private const string _fileOperationResultNodeName = "FileOperationResult";
        private const string _fileSizeNodeName = "FileSize";
        private const string _fileOperationSelectorNodeName = "FileOperationSelector";
        private const string _fileOperationExecuteNodeName = "FileOperationExecute";
        private const string _fileAccessBufferNodeName = "FileAccessBuffer";
        /// <summary>
        /// These node references stay null until Connect succeeds, so the transfer handlers and
        /// helpers depend on Connect having run first.
        /// </summary>
        private Enumeration _fileSelectorNode = null;
        private Enumeration _fileOpenModeNode = null;
        private Integer _fileAccessOffsetNode = null;
        private Integer _fileAccessLengthNode = null;
        private Enumeration _fileOperationStatusNode = null;
        private Integer _fileOperationResultNode = null;
        private Integer _fileSizeNode = null;
        private Enumeration _fileOperationSelectorNode = null;
        private Command _fileOperationExecuteNode = null;
        private Register _fileAccessBufferNode = null;
        /// <summary>
        /// Optional node: when it is present, a value of 1 disables the control; when the node map
        /// lacks it, the enabled state is never tied to it.
        /// </summary>
        private Integer _TLParamsLocked = null;
        /// <summary>
        /// Both dialogs are created once in the constructor and reused on every click; the handlers
        /// read FileName after ShowDialog returns.
        /// </summary>
        private OpenFileDialog m_openFileDialog;
        private SaveFileDialog m_saveFileDialog;

        public FileAccessControl()
        {
            InitializeComponent();
            m_openFileDialog = new OpenFileDialog();
            m_saveFileDialog = new SaveFileDialog();

        }

        /// <summary>
        /// Connect ends in an exception whenever the feature is unavailable. A null node map throws
        /// at once; any failure inside the try, including the deliberate unsupported-device throw,
        /// is caught, clears _featureAvailable, and is replaced by the exception raised after the
        /// serial number has been resolved.
        /// </summary>
        public override void Connect(INodeMap nodemap, string nodename, string namelabel = "")
        {
            if (nodemap == null)
            {
                throw new Exception("NodeMap is null.");
            }
            try
            {
                _nodeMap = nodemap;
                _fileSelectorNode = nodemap.GetNode<Enumeration>(_fileSelectorNodeName);
                _fileOpenModeNode = nodemap.GetNode<Enumeration>(_fileOpenModeNodeName);
                _fileAccessOffsetNode = nodemap.GetNode<Integer>(_fileAccessOffsetNodeName);
                _fileAccessLengthNode = nodemap.GetNode<Integer>(_fileAccessLengthNodeName);
                _fileOperationStatusNode = nodemap.GetNode<Enumeration>(_fileOperationStatusNodeName);
                _fileOperationResultNode = nodemap.GetNode<Integer>(_fileOperationResultNodeName);
                _fileSizeNode = nodemap.GetNode<Integer>(_fileSizeNodeName);
                _fileOperationSelectorNode = nodemap.GetNode<Enumeration>(_fileOperationSelectorNodeName);
                _fileOperationExecuteNode = nodemap.GetNode<Command>(_fileOperationExecuteNodeName);
                _fileAccessBufferNode = nodemap.GetNode<Register>(_fileAccessBufferNodeName);
                _TLParamsLocked = nodemap.GetNode<Integer>("TLParamsLocked");

                // Offset, length, result and size are not part of this check; only these six nodes
                // decide whether the control is usable.
                if (_fileSelectorNode == null ||
                    _fileOpenModeNode == null ||
                    _fileOperationStatusNode == null ||
                    _fileOperationSelectorNode == null ||
                    _fileOperationExecuteNode == null ||
                    _fileAccessBufferNode == null)
                {
                    // The control is disabled only on this path; other failures inside the try
                    // leave IsEnabled as it was.
                    IsEnabled = false;
                    _featureAvailable = false;
                    throw new System.Exception(String.Format("FileAccess is not supported by current device"));
                }

                // Populate File Selector ComboBox
                cboFileSelector.Connect(nodemap, _fileSelectorNodeName);
                // The combo box label is collapsed because the group box header, set through
                // SetControlNameLabel, serves as the label.
                cboFileSelector.NameLabelVisibility = Visibility.Collapsed;

                _featureAvailable = true;

            }
            catch
            {
                _featureAvailable = false;
            }

            // The serial number is resolved before the availability check, so it is set even when
            // Connect goes on to throw.
            if (string.IsNullOrWhiteSpace(_serialNumber))
                _serialNumber = RetrieveDeviceID(nodemap);

            if (!_featureAvailable)
            {
                log.Debug($"{FormatedSerialNumber}FileAccess is not supported by current device.");
                throw new Exception($"{FormatedSerialNumber}FileAccess is not supported by current device.");
            }

            // Event and callback registration is reached only when all required nodes were found.
            RegisterInterfaceEvents();
            RegisterGenICamCallbacks();

            if (_TLParamsLocked != null)
            {
                // The starting state follows whether TLParamsLocked is writable; later changes
                // follow its value through TLParamsLocked_Updated.
                IsEnabled = _TLParamsLocked.IsWritable;
            }
        }

        public override void Disconnect()
        {
            // The callback is removed before base.Disconnect so the handler is detached from the
            // node before the base teardown runs.
            UnregisterGenICamCallbacks();
            base.Disconnect();
        }

        /// <summary>
        /// _callbackRegistered records the subscription, so UnregisterGenICamCallbacks only removes
        /// the handler after it has actually been added.
        /// </summary>
        private void RegisterGenICamCallbacks()
        {
            if (_TLParamsLocked != null)
            {
                _TLParamsLocked.Updated += TLParamsLocked_Updated;
                _callbackRegistered = true;
            }
        }

        /// <summary>
        /// Any value other than 1 enables the control (0 or 2 both enable it); when the node is
        /// unavailable or unreadable, the current state is left unchanged.
        /// </summary>
        private void TLParamsLocked_Updated(INode node)
        {
            if (_TLParamsLocked.IsAvailable && _TLParamsLocked.IsReadable)
            {
                IsEnabled = _TLParamsLocked.Value == 1 ? false : true;
            }
        }

        private void UnregisterGenICamCallbacks()
        {
            if (_TLParamsLocked != null && _callbackRegistered)
            {
                _TLParamsLocked.Updated -= TLParamsLocked_Updated;
                _callbackRegistered = false;
            }
        }

        /// <summary>
        /// Only the combo box caches node state; the file nodes are read on demand inside the
        /// handlers.
        /// </summary>
        public override void Refresh()
        {
            cboFileSelector.Refresh();
        }

        /// <summary>
        /// Entries are matched by DisplayName, ignoring case, and the first match is written to the
        /// node, so "open" selects an entry shown as "Open". If no entry matches, the node is left
        /// unchanged without an error, and callers only notice through the status check that
        /// follows.
        /// </summary>
        private void ToggleEnumerationNode(IEnum node, string targetSelection)
        {
            if (node == null)
            {
                throw new SpinnakerException($"{FormatedSerialNumber}IEnum is null.");
            }

            if (string.IsNullOrEmpty(targetSelection))
            {
                throw new SpinnakerException($"{FormatedSerialNumber}Input string is empty.");
            }

            foreach (SpinnakerNET.GenApi.EnumEntry enum_valid in node.Entries)
            {
                if (enum_valid.DisplayName.ToLower() == targetSelection.ToLower())
                {
                    node.Value = enum_valid.Value;
                    break;
                }
            }
        }

        /// <summary>
        /// Compares the symbolic String of the current entry, ignoring case, unlike
        /// ToggleEnumerationNode, which matches on DisplayName. A mismatch is logged and returns
        /// false rather than throwing.
        /// </summary>
        private bool CheckNodeStatus(IEnum node, string expected)
        {
            if (node == null)
            {
                throw new SpinnakerException($"{FormatedSerialNumber}IEnum is null.");
            }

            if (string.IsNullOrEmpty(expected))
            {
                throw new SpinnakerException($"{FormatedSerialNumber}Expected value string is empty.");
            }

            if (node.Value.String.ToLower() != expected.ToLower())
            {
                log.Debug($"{FormatedSerialNumber}{node.DisplayName}'s value didn't match {expected}.");
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Closes whichever device file the FileSelector node currently selects and reports whether
        /// the status came back as "success".
        /// </summary>
        private bool CloseFile()
        {
            log.Debug($"{FormatedSerialNumber}Closing File Node.");
            ToggleEnumerationNode(_fileOperationSelectorNode, "close");
            _fileOperationExecuteNode.Execute();
            return CheckNodeStatus(_fileOperationStatusNode, "success");
        }


        /// <summary>
        /// The selector and the open mode must both be set before Execute, because the single
        /// execute command acts on whatever they hold at that moment.
        /// </summary>
        private bool OpenFileToRead()
        {
            log.Debug($"{FormatedSerialNumber}Opening FileNode to perform Read operation.");
            ToggleEnumerationNode(_fileOperationSelectorNode, "open");
            ToggleEnumerationNode(_fileOpenModeNode, "read");
            _fileOperationExecuteNode.Execute();
            return CheckNodeStatus(_fileOperationStatusNode, "success");
        }


        private bool OpenFileToWrite()
        {
            log.Debug($"{FormatedSerialNumber}Opening FileNode to perform Write operation.");
            ToggleEnumerationNode(_fileOperationSelectorNode, "open");
            ToggleEnumerationNode(_fileOpenModeNode, "write");
            _fileOperationExecuteNode.Execute();
            return CheckNodeStatus(_fileOperationStatusNode, "success");
        }


        /// <summary>
        /// Runs one read of FileAccessLength bytes into the buffer register; the caller takes the
        /// byte count from FileOperationResult.
        /// </summary>
        private bool ExecuteReadCommand()
        {
            log.Debug($"{FormatedSerialNumber}Executing Read Command.");
            ToggleEnumerationNode(_fileOperationSelectorNode, "read");
            _fileOperationExecuteNode.Execute();
            return CheckNodeStatus(_fileOperationStatusNode, "success");
        }


        /// <summary>
        /// The caller must fill the buffer register and set FileAccessLength before calling this,
        /// because Execute consumes both.
        /// </summary>
        private bool ExecuteWriteCommand()
        {
            log.Debug($"{FormatedSerialNumber}Executing Write Command.");
            ToggleEnumerationNode(_fileOperationSelectorNode, "write");
            _fileOperationExecuteNode.Execute();
            return CheckNodeStatus(_fileOperationStatusNode, "success");
        }


        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancelling the dialog returns before any device node is touched.
                if (m_saveFileDialog.ShowDialog() == false)
                {
                    return;
                }

                List<byte> fileData = new List<byte>();

                // A failed open is followed by a close and one more open attempt; if either the
                // close or the second open does not report success, the exception includes the
                // current status string.
                if (!OpenFileToRead())
                {
                    if (!CloseFile())
                    {
                        throw new SpinnakerException($"{FormatedSerialNumber}Problem opening file node. Status = {_fileOperationStatusNode.Value.String}");
                    }

                    if (!OpenFileToRead())
                    {
                        throw new SpinnakerException($"{FormatedSerialNumber}Problem opening file node. Status = {_fileOperationStatusNode.Value.String}");
                    }
                }


                long fileSize = _fileSizeNode.Value;
                log.Debug($"{FormatedSerialNumber}File Size = {fileSize}");

                long fileAccessLength = _fileAccessLengthNode.Value;
                // Fallback chunk size, used only when reading the buffer register's length throws.
                long fileBufferLength = 256;

                try
                {
                    fileBufferLength = _fileAccessBufferNode.Length;
                }
                catch
                {
                    // Ignore...
                }

                // Widening the access length to the buffer size cuts the number of round trips;
                // the value is read back so the loop uses what the node actually accepted.
                // Example: length 16 with a 256-byte buffer becomes 256.
                if (fileAccessLength < fileBufferLength && _fileAccessLengthNode.IsWritable)
                {
                    try
                    {
                        _fileAccessLengthNode.Value = fileBufferLength;
                        fileAccessLength = _fileAccessLengthNode.Value;
                    }
                    catch (Exception exc)
                    {
                        log.Debug($"{FormatedSerialNumber}Problem updating FileAccessNede", exc);
                    }
                }
                log.Debug($"{FormatedSerialNumber}File Access Length = {fileAccessLength}");

                log.Debug($"{FormatedSerialNumber}File Access Offset = {_fileAccessOffsetNode.Value}");
                // A non-zero offset is reset so that reading starts at the beginning of the file;
                // if the node is not writable, the existing offset stays.
                if (_fileAccessOffsetNode.Value != 0 && _fileAccessOffsetNode.IsWritable)
                {
                    _fileAccessOffsetNode.Value = 0;
                    log.Debug($"{FormatedSerialNumber}Set File Access Offset to {_fileAccessOffsetNode.Value}");
                }

                // Ceiling division: a 1000-byte file with length 256 gives 3 + 1 = 4 reads, the
                // last returning 232 bytes. A size of 0 gives no reads and writes an empty local
                // file; an access length of 0 throws DivideByZeroException, which the general
                // catch wraps.
                long maxReadSize = (fileSize / fileAccessLength) + ((fileSize % fileAccessLength) == 0 ? 0 : 1);
                log.Debug($"{FormatedSerialNumber}Expected number of Read operations to perform: {maxReadSize}");

                // The wait cursor is cleared in the finally block on every exit path.
                Mouse.OverrideCursor = Cursors.Wait;

                for (long i = 0; i < maxReadSize; i++)
                {
                    ExecuteReadCommand();
                    long reportedSizeRead = _fileOperationResultNode.Value;
                    log.Debug($"{FormatedSerialNumber}Read {reportedSizeRead} bytes.");

                    log.Debug($"{FormatedSerialNumber}File Access Buffer length: {_fileAccessBufferNode.Length}");

                    byte[] tempFileData;
                    // The register returns its full length regardless of how much was read, so
                    // bytes beyond the reported count are trimmed. Example: a 232-byte last read
                    // from a 256-byte buffer drops 24 bytes.
                    _fileAccessBufferNode.Read(out tempFileData);
                    List<byte> tempReadData = new List<byte>(tempFileData);

                    if (tempReadData.Count > reportedSizeRead)
                    {
                        tempReadData.RemoveRange((int)reportedSizeRead, (int)(tempReadData.Count - reportedSizeRead));
                        log.Debug($"{FormatedSerialNumber}Valid data length: {tempReadData.Count}");
                    }

                    fileData.AddRange(tempReadData);
                    log.Debug($"{FormatedSerialNumber}Total bytes Read: {fileData.Count} of {fileSize}");
                }

                // The local file is written only after every chunk has been read, so a failure
                // partway leaves nothing on disk.
                File.WriteAllBytes(m_saveFileDialog.FileName, fileData.ToArray());

                // A failed close is only logged; the saved file is kept.
                if (!CloseFile())
                {
                    log.Debug($"{FormatedSerialNumber}Problem closing file.");
                }
            }
            catch (SpinnakerException exc)
            {
                // Exceptions that are already SpinnakerException are logged and rethrown as they
                // are; others, such as local I/O errors, are wrapped below with the same message.
                log.Error($"{FormatedSerialNumber}There was a problem downloading file from device.", exc);
                throw exc;
            }
            catch (Exception exc)
            {
                log.Error($"{FormatedSerialNumber}There was a problem downloading file from device.", exc);
                throw new SpinnakerException($"{FormatedSerialNumber}There was a problem downloading file from device.", exc);
            }
            finally
            {
                // This also runs after a cancelled dialog, where the cursor was never changed.
                Mouse.OverrideCursor = null;
            }
        }


        private void UploadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fileName = "";

                if (m_openFileDialog.ShowDialog() == false)
                {
                    return;
                }

                fileName = m_openFileDialog.FileName;

                // This guard turns an empty selection into a SpinnakerException before any device
                // step runs.
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new SpinnakerException($"{FormatedSerialNumber}Problem opening file. File name is empty.");
                }

                byte[] fileData = File.ReadAllBytes(fileName);

                // An empty file is not rejected: the device file is still opened for writing and
                // closed, with zero write operations in between.
                if (fileData.Length == 0)
                {
                    log.Debug($"{FormatedSerialNumber}Empty file. No data will be written to camera.");
                }

                if (!OpenFileToWrite())
                {
                    if (!CloseFile())
                    {
                        throw new SpinnakerException($"{FormatedSerialNumber}Problem opening file node. Status = {_fileOperationStatusNode.Value.String}");
                    }

                    if (!OpenFileToWrite())
                    {
                        throw new SpinnakerException($"{FormatedSerialNumber}Problem opening file node. Status = {_fileOperationStatusNode.Value.String}");
                    }
                }


                long fileSize = fileData.Length;

                long fileAccessLength = _fileAccessLengthNode.Value;
                long fileBufferLength = 256;

                try
                {
                    fileBufferLength = _fileAccessBufferNode.Length;
                }
                catch
                {
                    // Ignore...
                }

                if (fileAccessLength < fileBufferLength && _fileAccessLengthNode.IsWritable)
                {
                    try
                    {
                        _fileAccessLengthNode.Value = fileBufferLength;
                        fileAccessLength = _fileAccessLengthNode.Value;
                    }
                    catch (Exception exc)
                    {
                        log.Debug($"{FormatedSerialNumber}Problem updating FileAccessNede", exc);
                    }
                }
                log.Debug($"{FormatedSerialNumber}File Access Length = {fileAccessLength}");

                log.Debug($"{FormatedSerialNumber}File Access Offset = {_fileAccessOffsetNode.Value}");
                if (_fileAccessOffsetNode.Value != 0 && _fileAccessOffsetNode.IsWritable)
                {
                    _fileAccessOffsetNode.Value = 0;
                    log.Debug($"{FormatedSerialNumber}Set File Access Offset to {_fileAccessOffsetNode.Value}");
                }

                // Same ceiling division as the download: 1001 bytes with length 256 gives 3 + 1 =
                // 4 writes.
                long maxWriteSize = (fileSize / fileAccessLength) + ((fileSize % fileAccessLength) == 0 ? 0 : 1);
                log.Debug($"{FormatedSerialNumber}Expected number of Write operations to perform: {maxWriteSize}");

                Mouse.OverrideCursor = Cursors.Wait;

                // sizeOffset tracks how far fileData has been copied out, while sizeLeftToWrite is
                // recomputed each pass from the totals the device reports.
                int sizeOffset = 0;
                int sizeLeftToWrite = (int)fileSize;
                int totalWritten = 0;
                bool perfomPadding = false;
                int bytesToPad = 0;

                for (long i = 0; i < maxWriteSize; i++)
                {
                    // Only a chunk smaller than the access length is padded, up to a multiple of
                    // 4. Example: 233 bytes left, 233 % 4 = 1, so 3 pad bytes are added; with 232
                    // left, no padding is added.
                    if (fileAccessLength > sizeLeftToWrite)
                    {
                        int modVal = sizeLeftToWrite % 4;
                        if (modVal != 0)
                        {
                            perfomPadding = true;
                            bytesToPad = 4 - modVal;
                        }
                    }

                    // The array holds either a full chunk or the remainder plus padding, but only
                    // real file bytes are copied in; the padding slots are filled with 0xFF below.
                    byte[] arrayToWrite = new byte[fileAccessLength <= sizeLeftToWrite ? fileAccessLength : (sizeLeftToWrite + bytesToPad)];
                    Array.Copy(fileData, sizeOffset, arrayToWrite, 0, fileAccessLength <= sizeLeftToWrite ? fileAccessLength : sizeLeftToWrite);

                    if (perfomPadding)
                    {
                        for (int j = 0; j < bytesToPad; j++)
                            arrayToWrite[sizeLeftToWrite + j] = 0XFF;
                    }

                    // The copy position advances by the bytes copied, not by the count the device
                    // reports as written.
                    sizeOffset += fileAccessLength <= sizeLeftToWrite ? (int)fileAccessLength : sizeLeftToWrite;

                    // The buffer is written before the length is adjusted and before the write
                    // command executes, so Execute acts on this chunk.
                    _fileAccessBufferNode.Write(arrayToWrite);

                    // For the final short chunk the access length is set to the unpadded count:
                    // with 233 bytes left, the register receives 236 bytes but the write command
                    // runs with length 233.
                    if (fileAccessLength > sizeLeftToWrite)
                    {
                        _fileAccessLengthNode.Value = sizeLeftToWrite;
                    }

                    ExecuteWriteCommand();

                    // FileOperationResult holds the byte count of this write; it drives
                    // totalWritten and therefore the next sizeLeftToWrite.
                    long reportedSizeRead = _fileOperationResultNode.Value;

                    log.Debug($"{FormatedSerialNumber}Written {reportedSizeRead} bytes.");
                    log.Debug($"{FormatedSerialNumber}File Access Offset: {_fileAccessOffsetNode.Value}");

                    totalWritten += (int)reportedSizeRead;
                    log.Debug($"{FormatedSerialNumber}Total bytes written: {totalWritten} of {fileSize}");

                    sizeLeftToWrite = fileData.Length - totalWritten;
                    log.Debug($"{FormatedSerialNumber}Total bytes left to be written: {sizeLeftToWrite}");
                }

                // As with the download, a failed close is only logged after all chunks have been
                // sent.
                if (!CloseFile())
                {
                    log.Debug($"{FormatedSerialNumber}Problem closing file.");
                }
            }
            catch (SpinnakerException exc)
            {
                log.Error($"{FormatedSerialNumber}There was a problem uploading file to device.", exc);
                throw exc;
            }
            catch (Exception exc)
            {
                log.Error($"{FormatedSerialNumber}There was a problem uploading file to device.", exc);
                throw new SpinnakerException($"{FormatedSerialNumber}There was a problem uploading file to device.", exc);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Keeps the group box header and the stored label in step.
        /// </summary>
        public override void SetControlNameLabel(string nameLabel)
        {
            gpbox.Header = nameLabel;
            ControlNameLabel = nameLabel;
        }

        public override string GetControlNameLabel()
        {
            return ControlNameLabel;
        }

        /// <summary>
        /// Hidden and Collapsed blank the header by calling SetControlNameLabel with an empty
        /// string, which also sets ControlNameLabel; other values re-apply the current
        /// ControlNameLabel. The requested visibility is stored afterwards.
        /// </summary>
        public override void SetNameLabelVisibility(Visibility visibility)
        {
            switch (visibility)
            {
                case Visibility.Hidden:
                case Visibility.Collapsed:
                    SetControlNameLabel("");
                    break;
                default:
                    SetControlNameLabel(ControlNameLabel);
                    break;
            }

            NameLabelVisibility = visibility;
        }
    }
}
