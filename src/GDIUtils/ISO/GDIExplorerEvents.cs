using System;

namespace GDIUtils.ISO
{
    public delegate void GDIExplorerStartExtractionHandler(GDIExplorerStartProcessEventArgs e);
    public delegate void GDIExplorerUpdateExtractHandler(GDIExplorerProcessExtractionEventArgs e);
    public delegate void GDIExplorerStartConvertHandler(GDIExplorerStartProcessEventArgs e);
    public delegate void GDIExplorerUpdateConvertHandler(GDIExplorerProcessConvertionEventArgs e);
    public delegate void GDIExplorerEndConvertHandler(EventArgs e);

    /// <summary>
    /// Describes a run to its progress window. Input and Output are format strings that take a
    /// name as {0}.
    /// </summary>
    public class GDIExplorerStartProcessEventArgs : EventArgs
    {
        public int CurrentSession { get; set; }
        public string PopupTitle { get; set; }
        public string Input { get; set; }
        public string Output { get; set; }
        public bool ShowEndMessageBox { get; set; }
        public string SuccessMessage { get; set; }
        public string SuccessTitle { get; set; }
    }

    /// <summary>
    /// Progress of one file of an extraction: Position of Length bytes written, file
    /// CurrentFileIndex of TotalFileCount.
    /// </summary>
    public class GDIExplorerProcessExtractionEventArgs : EventArgs
    {
        public string File { get; set; }
        public string Output { get; set; }
        public long Position { get; set; }
        public long Length { get; set; }
        public int CurrentFileIndex { get; set; }
        public int TotalFileCount { get; set; }
    }

    /// <summary>
    /// Progress of one audio track of a conversion: Position of Length bytes written, track
    /// CurrentFileIndex of TotalFileCount.
    /// </summary>
    public class GDIExplorerProcessConvertionEventArgs : EventArgs
    {
        public string File { get; set; }
        public string Output { get; set; }
        public int Position { get; set; }
        public int Length { get; set; }
        public int CurrentFileIndex { get; set; }
        public int TotalFileCount { get; set; }
    }
}
