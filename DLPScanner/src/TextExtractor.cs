/*
 * Pulls text out of files and their embedded subfiles for pattern scanning, using the WELROBEX
 * document filter library. Execute opens one file and compares the format the library detects with
 * the file's extension, reporting mismatches through OnWrongDocumentType. It then hands the opened
 * extractor to ProcessFile, which streams the body text into a bounded buffer and passes each full
 * chunk to OnTextChunk. ProcessFile then calls itself on every subfile that is not excluded. The
 * library handle and the format/extension tables are static and filled once by the static
 * constructor. The chunk buffer and the malicious-archive counter belong to the instance and are
 * shared by every nested ProcessFile call of a single Execute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using NLog;
using WELROBEX.DocumentFilters;
using ZetaLongPaths;

namespace DLPScanner
{

  public class TextExtractor : AbstractDLPTextExctractor
  {
    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// A single library reader is shared by all instances. The static constructor initializes it
    /// before any instance can call GetExtractor.
    /// </summary>
    private static readonly FileReaders Welrobex = new FileReaders();
    /// <summary>
    /// Counts archive levels that ended with the "possible malicious archive" error during one
    /// Execute. Execute resets it for each top-level file, and every nested ProcessFile call adds
    /// to the same count. Reaching 15 turns the warnings into a MaliciousArchiveException.
    /// </summary>
    public int _numberOfConsecutiveMaliciousArchiveErrors = 0;


    /// <summary>
    /// Holds the text gathered for the next OnTextChunk call. Its MaxCapacity is ChunkMaxLength,
    /// and ProcessFile uses that hard limit to decide when to flush.
    /// </summary>
    private StringBuilder _chunkBuffer;

    /// <summary>
    /// Subfile processing is on by default. Capacity and maximum capacity are both ChunkMaxLength,
    /// so the buffer never grows past one chunk.
    /// </summary>
    public TextExtractor()
    {
      ProcessSubfiles = true;
      _chunkBuffer = new StringBuilder(ChunkMaxLength, ChunkMaxLength);
    }

    /// <summary>
    /// A null argument keeps the default: an empty exclusion list, or no extra categories at all,
    /// in which case Execute skips that check.
    /// </summary>
    public TextExtractor(List<string> excludeExtensions, Dictionary<string, List<string>> additionalDocumentCategories)
      : this()
    {
      if (excludeExtensions != null) _excludeExtensions = excludeExtensions;
      if (additionalDocumentCategories != null) _additionalDocumentCategories = additionalDocumentCategories;
    }

    // Determines whether to extract the subfiles from the archive(s)
    public bool ProcessSubfiles { get; set; }

    /// <summary>
    /// Turns a numeric library error code inside a message into its IGR_E_ name. It walks errorList
    /// from the last entry to the first, and the first entry whose code occurs in the message ends
    /// the search. For example, "Error opening document, error code 12" passes over 16, 15, 14 and
    /// 13, then matches "12" and becomes "... error code IGR_E_NOT_VALID_FOR_THIS_CLASS". A null or
    /// empty message, or one that matches no code, is returned unchanged.
    /// </summary>
    private static string UpdateWelroBexException(string exception)
    {
      if (string.IsNullOrEmpty(exception))
        return exception;

      for (int i = errorList.Length - 1; i >= 0; i--)
      {
        string originalString = exception;
        exception = exception.Replace(errorList[i].errorCode, errorList[i].errorString);
        if (originalString != exception)
          return exception;
      }

      return exception;
    }
    /// <summary>
    /// Returns the enum member's DescriptionAttribute text, or else its name. No DocumentFormats
    /// member has the attribute, so for those members the result is the member name, such as
    /// "Microsoft_Excel". That name is the key used to look up _additionalDocumentCategories and
    /// the text passed to OnWrongDocumentType.
    /// </summary>
    public static string GetEnumDescription(Enum value)
    {
      FieldInfo fi = value.GetType().GetField(value.ToString());

      DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

      if (attributes != null && attributes.Length > 0)
        return attributes[0].Description;
      else
        return value.ToString();
    }

    /// <summary>
    /// Execute casts the integer from getFileType straight to this enum, so each member's value has
    /// to equal the file type code the extractor reports for that format. Gaps in the numbering are
    /// codes that have no member here.
    /// </summary>
    private enum DocumentFormats
    {
      Text = 2,
      WordStar = 3,
      MultiMate = 4,
      Microsoft_Word_for_DOS = 5,
      WordPerfect = 6,
      DCA_RFT = 7,
      Source_Code = 8,
      ProWrite = 9,
      WordPerfect42 = 10,
      XYwrite = 11,
      WordStar5 = 12,
      WordStar2000 = 13,
      Manuscript = 14,
      DisplayWrite4 = 15,
      WangWP = 16,
      FW3 = 18,
      Fast_Find_Index = 19,
      Rich_Text_Format = 20,
      OAII = 22,
      dBASE_Database = 23,
      QA3 = 24,
      Microsoft_Word_for_Windows = 25,
      DisplayWrite5 = 26,
      WangWPplus = 27,
      Signature = 28,
      Mass11 = 29,
      AmiPro = 30,
      Microsoft_Works = 34,
      Uniplex = 37,
      Transcript = 39,
      SGML = 40,
      Microsoft_Windows_Write = 46,
      Microsoft_PowerPoint = 47,
      HTML = 49,
      Adobe_PDF = 51,
      Microsoft_Excel = 52,
      Microsoft_Outlook_Email_Message = 54,
      AutoDesk_AutoCad = 55,
      Hangul = 56,
      Lotus_WordPro = 57,
      Microsoft_Compiled_Help = 58,
      Zip_Archive = 59,
      MPEG_Audio_Layer3 = 60,
      XML = 62,
      Lotus_Notes = 63,
      Email_Message = 64,
      Microsoft_HTML_Archive = 65,
      Adobe_Shockwave_Flash = 66,
      vCard = 68,
      Microsoft_Visio = 70,
      Tagged_Image_File_Format = 72,
      JPEG_Image = 73,
      Text_UTF8 = 74,
      Text_UCS2 = 75,
      Open_Document_Format = 76,
      XML_document = 77,
      Microsoft_PST_OST = 78,
      Sendmail_MBOX = 79,
      Microsoft_OneNote = 80,
      Microsoft_Document_Imaging = 81,
      Microsoft_Windows_Media = 82,
      Microsoft_Open_XML_Paper_Spec = 83,
      Log_file = 85,
      Seven_Zip_Archive = 86,
      GNU_Zip_Archive_GZIP = 87,
      Roshal_Archive_RAR = 88,
      Apple_iWork = 89,
      Microsoft_Project = 90,
      JustSystems_Ichitaro = 92,
      ISO_Disk_Image = 93,
      Microsoft_Cabinet_Archive = 94,
      Apple_Disk_Image = 95,
      bzip2_Archive = 97,
      UNIX_cpio_Archive = 98,
      Tape_Archive_TAR = 99,
      LZH_Archive = 100,
      ARJ_Archive = 101,
      Microsoft_Binder = 102,
      RedHat_Package_Manager_Archive = 103,
      Microsoft_Publisher = 104,
      QuickBooks_Backup = 105,
      Real_Media = 106,
      Adobe_Flash_Video = 107,
      ThreeGP = 108,
      DVD_Video_Object = 109,
      TrueType_Font = 110,
      QuickBooks_for_Windows = 111,
      Intergraph_Microstation_CAD_DGN = 112,
      MPEG_Video = 113,
      MPEG4_Video = 114,
      Audio_Interchange_File_Format = 115,
      OGG_Vorbis_Audio = 116,
      OGG_FLAC_Audio = 117,
      Microsoft_Bitmap = 118,
      Microsoft_Access = 119,
      PCX_Image = 120,
      GIF_Image = 121,
      Portable_Network_Graphics_Image = 122,
      Adobe_Photoshop_Image = 123,
      WAVE_Audio = 124,
      AVI_Video = 125,
      Apple_QuickTime = 126,
      MIDI_Audio = 127,
      Microsoft_Windows_Metafile = 128,
      Microsoft_Windows_Enhanced_Metafile = 129,
      Adobe_PostScript = 130,
      Adobe_InDesign = 131,
      Adobe_Illustrator = 132,
      Microsoft_Windows_Executable = 133,
      Linux_Executable = 134,
      BinHex_Encoded_File = 135,
      Paradox_Database = 137,
      StuffIt_Archive = 138,
      Corel_Draw_Image = 139,
      StuffItX_Archive = 140,
      QuarkXpress = 141,
      Microsoft_Windows_Installer = 142,
      ACE_Archive = 143,
      Apple_Executable = 144,
      StuffIt_Self_Extracting_Archive = 145,
      DVD_Information_File = 146,
      Microsoft_Windows_Movie_Maker = 147,
      MathCAD = 148,
      BitTorrent_Metafile = 149,
      Microsoft_Windows_Shortcut = 150,
      AutoCAD_Drawing_Exchange_Format = 151
    }

    /// <summary>
    /// Maps each format to the extensions accepted for it, in upper case and without a dot. A
    /// format with no entry here is not checked at all in Execute.
    /// </summary>
    private static readonly Dictionary<DocumentFormats, string[]> _extensionsByDocumentFormat = new Dictionary<DocumentFormats, string[]>();

    /// <summary>
    /// The reverse of _extensionsByDocumentFormat, built in the static constructor. An extension
    /// claimed by several formats, such as "DOC", lists all of them.
    /// </summary>
    private static readonly Dictionary<string, List<DocumentFormats>> _documentFormatsByExtension = new Dictionary<string, List<DocumentFormats>>();

    /// <summary>
    /// Extra extensions allowed per format, keyed by the member name from GetEnumDescription.
    /// Execute compares against these lists with the upper-cased extension, so entries only match
    /// when written in upper case.
    /// </summary>
    private readonly Dictionary<string, List<string>> _additionalDocumentCategories;



    /// <summary>
    /// Runs once, before the first use of the type. The library has to be initialized here before
    /// any GetExtractor call. The two maps must be complete before Execute reads them.
    /// </summary>
    static TextExtractor()
    {
      // Loads the library with its license key and the current directory as the second argument.
      Welrobex.Initialize(WELROBEXDocumentFiltersLicense.WELROBEX_LICENSE_KEY, ".");
      
      Program.InitializeExceptionHandling();

      // Dictionary.Add throws on a repeated key, so each format may be added only once. These
      // calls sit outside the try below, so a duplicate would make the type fail to initialize.
      _extensionsByDocumentFormat.Add(DocumentFormats.Seven_Zip_Archive, new string[] { "7Z" });
      // Plain text also accepts "DOC", so a .doc file detected as plain text is not reported as
      // mistyped.
      _extensionsByDocumentFormat.Add(DocumentFormats.Text, new string[] { "TXT", "LST", "CSV", "LOG", "ME", "ION", "NFO", "TEXT", "DOC" });
      _extensionsByDocumentFormat.Add(DocumentFormats.ACE_Archive, new string[] { "ACE" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Apple_Disk_Image, new string[] { "DMG" });
      _extensionsByDocumentFormat.Add(DocumentFormats.ARJ_Archive, new string[] { "ARJ" });
      _extensionsByDocumentFormat.Add(DocumentFormats.bzip2_Archive, new string[] { "BZ2", "TBZ2" });
      _extensionsByDocumentFormat.Add(DocumentFormats.ISO_Disk_Image, new string[] { "ISO" });
      _extensionsByDocumentFormat.Add(DocumentFormats.LZH_Archive, new string[] { "LZH" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Cabinet_Archive, new string[] { "CAB" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Binder, new string[] { "OBD" });
      _extensionsByDocumentFormat.Add(DocumentFormats.RedHat_Package_Manager_Archive, new string[] { "RPM" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Roshal_Archive_RAR, new string[] { "RAR" });
      _extensionsByDocumentFormat.Add(DocumentFormats.StuffIt_Archive, new string[] { "SIT" });
      // "EXE" is listed for both this format and Microsoft_Windows_Executable. An .exe file passes
      // the check under either detected format.
      _extensionsByDocumentFormat.Add(DocumentFormats.StuffIt_Self_Extracting_Archive, new string[] { "SEA", "EXE" });
      _extensionsByDocumentFormat.Add(DocumentFormats.StuffItX_Archive, new string[] { "SITX" });
      _extensionsByDocumentFormat.Add(DocumentFormats.GNU_Zip_Archive_GZIP, new string[] { "GZ" });
      _extensionsByDocumentFormat.Add(DocumentFormats.UNIX_cpio_Archive, new string[] { "CPIO" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Tape_Archive_TAR, new string[] { "TAR" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Zip_Archive, new string[] { "ZIP", "JAR", "GG", "XAP" });
      _extensionsByDocumentFormat.Add(DocumentFormats.dBASE_Database, new string[] { "DBF", "DB", "DB3" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Access, new string[] { "MDB" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Paradox_Database, new string[] { "DB" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Outlook_Email_Message, new string[] { "MSG" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Sendmail_MBOX, new string[] { "MBOX" });
      _extensionsByDocumentFormat.Add(DocumentFormats.ThreeGP, new string[] { "3GP" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Adobe_Shockwave_Flash, new string[] { "SWF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Adobe_Flash_Video, new string[] { "FLV" });
      _extensionsByDocumentFormat.Add(DocumentFormats.AVI_Video, new string[] { "AVI" });
      _extensionsByDocumentFormat.Add(DocumentFormats.DVD_Information_File, new string[] { "IFO", "BUP" });
      _extensionsByDocumentFormat.Add(DocumentFormats.DVD_Video_Object, new string[] { "VOB" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Windows_Movie_Maker, new string[] { "MSWMM" });
      _extensionsByDocumentFormat.Add(DocumentFormats.MIDI_Audio, new string[] { "MID", "MIDI", "SMF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.MPEG_Video, new string[] { "MPG" });
      _extensionsByDocumentFormat.Add(DocumentFormats.MPEG_Audio_Layer3, new string[] { "MP3" });
      _extensionsByDocumentFormat.Add(DocumentFormats.MPEG4_Video, new string[] { "MP4" });
      _extensionsByDocumentFormat.Add(DocumentFormats.OGG_FLAC_Audio, new string[] { "FLAC" });
      _extensionsByDocumentFormat.Add(DocumentFormats.OGG_Vorbis_Audio, new string[] { "OGG" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Apple_QuickTime, new string[] { "MOV" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Real_Media, new string[] { "RM" });
      _extensionsByDocumentFormat.Add(DocumentFormats.WAVE_Audio, new string[] { "WAV", "AIFF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Windows_Media, new string[] { "WMA", "WMV" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Apple_Executable, new string[] { "BIN" });
      _extensionsByDocumentFormat.Add(DocumentFormats.BinHex_Encoded_File, new string[] { "HBX", "HEX", "HQX" });
      _extensionsByDocumentFormat.Add(DocumentFormats.BitTorrent_Metafile, new string[] { "TORRENT" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Linux_Executable, new string[] { "ELF", "NEXE" });
      // LOG and TXT are accepted under both Text and Log_file.
      _extensionsByDocumentFormat.Add(DocumentFormats.Log_file, new string[] { "LOG", "TXT" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Project, new string[] { "MPP", "MPX" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Windows_Executable, new string[] { "EXE", "COM", "SYS", "DLL", "CPL" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Windows_Installer, new string[] { "MSI" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Windows_Shortcut, new string[] { "LNK", "URL" });
      _extensionsByDocumentFormat.Add(DocumentFormats.OAII, new string[] { "OAII" });
      _extensionsByDocumentFormat.Add(DocumentFormats.vCard, new string[] { "VCF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_PowerPoint, new string[] { "PPT", "PPTX" });
      _extensionsByDocumentFormat.Add(DocumentFormats.GIF_Image, new string[] { "GFA", "GIF", "GIFF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.JPEG_Image, new string[] { "JPEG", "JPG", "JPE", "JIF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Document_Imaging, new string[] { "MDI" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Bitmap, new string[] { "BMP" });
      _extensionsByDocumentFormat.Add(DocumentFormats.PCX_Image, new string[] { "PCX" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Portable_Network_Graphics_Image, new string[] { "PNG" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Tagged_Image_File_Format, new string[] { "TIF", "TIFF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Excel, new string[] { "XLS", "XLSX", "XLSB", "XLT", "XLTX" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Works, new string[] { "WPS" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Compiled_Help, new string[] { "CHM" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_OneNote, new string[] { "ONE" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Rich_Text_Format, new string[] { "RTF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.SGML, new string[] { "SGML" });
      _extensionsByDocumentFormat.Add(DocumentFormats.XML, new string[] { "XML" });
      _extensionsByDocumentFormat.Add(DocumentFormats.XML_document,
                                      new string[] { "XML", "XSL", "XSD", "CONFIG", "VSIXMANIFEST", "ASPX", "RSS", "MANIFEST", "LIBRARY-MS", "RESX", "XAML", "XSX", "JSP", "VCPROJ", "VSSETTINGS", "PLIST", "SEARCHCONNECTOR-MS" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Windows_Enhanced_Metafile, new string[] { "EMF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Windows_Metafile, new string[] { "WMF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Adobe_Illustrator, new string[] { "AI" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Adobe_InDesign, new string[] { "INDD" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Adobe_Photoshop_Image, new string[] { "PSD" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Adobe_PDF, new string[] { "PDF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.AutoCAD_Drawing_Exchange_Format, new string[] { "DXF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.AutoDesk_AutoCad, new string[] { "DWG" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Corel_Draw_Image, new string[] { "CDR" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Intergraph_Microstation_CAD_DGN, new string[] { "DGN" });
      _extensionsByDocumentFormat.Add(DocumentFormats.MathCAD, new string[] { "MCD", "XMCD" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Open_XML_Paper_Spec, new string[] { "XPS", "OXPS" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Visio, new string[] { "VSD" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Adobe_PostScript, new string[] { "PS" });
      _extensionsByDocumentFormat.Add(DocumentFormats.AmiPro, new string[] { "AMI", "SAM" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Apple_iWork, new string[] { "PAGES", "NUMBERS", "KEY" });
      _extensionsByDocumentFormat.Add(DocumentFormats.FW3, new string[] { "FW3" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Hangul, new string[] { "HWP" });
      _extensionsByDocumentFormat.Add(DocumentFormats.DCA_RFT, new string[] { "RFT", "FFT" });
      // "RFT", "DCA" and "DOC" are shared by several word-processor formats. Each shared extension
      // is accepted for every format that lists it.
      _extensionsByDocumentFormat.Add(DocumentFormats.DisplayWrite4, new string[] { "RFT", "DCA", "DW4", "DOC" });
      _extensionsByDocumentFormat.Add(DocumentFormats.DisplayWrite5, new string[] { "RFT", "DCA", "DW5", "DOC" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Lotus_Notes, new string[] { "NSF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Lotus_WordPro, new string[] { "LWP" });
      _extensionsByDocumentFormat.Add(DocumentFormats.JustSystems_Ichitaro, new string[] { "JTD", "JBW", "JTT" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Mass11, new string[] { "M11" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Publisher, new string[] { "PUB" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Word_for_DOS, new string[] { "DOC" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Word_for_Windows, new string[] { "DOC", "DOCX", "DOT", "DOTX", "DOTM" });
      _extensionsByDocumentFormat.Add(DocumentFormats.MultiMate, new string[] { "DOX" });
      _extensionsByDocumentFormat.Add(DocumentFormats.ProWrite, new string[] { "PW", "PW1", "PW2" });
      _extensionsByDocumentFormat.Add(DocumentFormats.QA3, new string[] { "QA", "QA3" });
      _extensionsByDocumentFormat.Add(DocumentFormats.QuickBooks_Backup, new string[] { "QBB" });
      _extensionsByDocumentFormat.Add(DocumentFormats.QuickBooks_for_Windows, new string[] { "QBW" });
      _extensionsByDocumentFormat.Add(DocumentFormats.TrueType_Font, new string[] { "TTF" });
      _extensionsByDocumentFormat.Add(DocumentFormats.WangWP, new string[] { "IWP" });
      _extensionsByDocumentFormat.Add(DocumentFormats.WangWPplus, new string[] { "IWP" });
      _extensionsByDocumentFormat.Add(DocumentFormats.Microsoft_Windows_Write, new string[] { "WRI" });
      _extensionsByDocumentFormat.Add(DocumentFormats.WordPerfect, new string[] { "WPD" });
      _extensionsByDocumentFormat.Add(DocumentFormats.WordPerfect42, new string[] { "WPD" });
      _extensionsByDocumentFormat.Add(DocumentFormats.WordStar2000, new string[] { "WS2", "DOC" });
      _extensionsByDocumentFormat.Add(DocumentFormats.WordStar, new string[] { "WSD" });
      _extensionsByDocumentFormat.Add(DocumentFormats.WordStar5, new string[] { "WS", "WSX" });
      _extensionsByDocumentFormat.Add(DocumentFormats.XYwrite, new string[] { "XY" });

      // Errors while building the log text or the reverse map are logged and swallowed, leaving
      // _documentFormatsByExtension possibly incomplete.
      try
      {
        StringBuilder formatInfo = new StringBuilder();
        // Iterates every declared member, so the log also names formats that have no extension
        // entry.
        foreach (DocumentFormats documentFormat in Enum.GetValues(typeof(DocumentFormats)))
        {
          string[] extensions = null;
          if (_extensionsByDocumentFormat.TryGetValue(documentFormat, out extensions))
          {
            formatInfo.AppendFormat("DocumentFormat: {0}, extensions: ", documentFormat);
            if (extensions != null)
            {
              for (int i = 0; i < extensions.Length; i++)
              {
                // Every extension except the last is followed by ", ". For example, {"TIF",
                // "TIFF"} is written as "TIF, TIFF".
                if (i != (extensions.Length - 1))
                  formatInfo.AppendFormat("{0}, ", extensions[i]);
                else
                  formatInfo.Append(extensions[i]);
              }
            }
            formatInfo.AppendLine();
          }
          else
            formatInfo.AppendFormat("DocumentFormat: {0}, doesn't have any extensions yet\n", documentFormat);
        }
        logger.Info("Supported document formats: {0}", formatInfo.ToString());

        foreach (var pair in _extensionsByDocumentFormat)
        {
          var format = pair.Key;
          var extensions = pair.Value;
          foreach (var extension in extensions)
          {
            List<DocumentFormats> documentFormats;
            // The first format seen for an extension creates its list, and later formats add to
            // it. For example, "DB" ends up with dBASE_Database and Paradox_Database.
            if (_documentFormatsByExtension.TryGetValue(extension, out documentFormats))
              documentFormats.Add(format);
            else
              _documentFormatsByExtension[extension] = new List<DocumentFormats> { format };
          }
        }
      }
      catch (Exception ex)
      {
        logger.Error(ex);
      }
    }

    /// <summary>
    /// Codes are matched as substrings of the exception message, in reverse array order, by
    /// UpdateWelroBexException. Keep the entries in ascending order so that longer codes are tested
    /// before their one-digit prefixes.
    /// </summary>
    private static readonly WelroBexError[] errorList = new WelroBexError[]
      {
        new WelroBexError() { errorCode = "1",  errorString = "IGR_E_OPEN_ERROR" },
        new WelroBexError() { errorCode = "2",  errorString = "IGR_E_WRONG_TYPE" },
        new WelroBexError() { errorCode = "3",  errorString = "IGR_E_IN_USE" },
        new WelroBexError() { errorCode = "4",  errorString = "IGR_E_NOT_READABLE" },
        new WelroBexError() { errorCode = "5",  errorString = "IGR_E_PASSWORD" },
        new WelroBexError() { errorCode = "10", errorString = "IGR_E_NOT_FOUND" },
        new WelroBexError() { errorCode = "11", errorString = "IGR_E_WRITE_ERROR" },
        new WelroBexError() { errorCode = "12", errorString = "IGR_E_NOT_VALID_FOR_THIS_CLASS" },
        new WelroBexError() { errorCode = "13", errorString = "IGR_E_ERROR" },
        new WelroBexError() { errorCode = "14", errorString = "IGR_E_INVALID_HANDLE" },
        new WelroBexError() { errorCode = "15", errorString = "IGR_E_INVALID_POINTER" },
        new WelroBexError() { errorCode = "16", errorString = "IGR_E_INVALID_PARAMETER" }
      };
    

    /// <summary>
    /// Pairs a numeric library error code, as it appears in exception text, with its symbolic name.
    /// </summary>
    private struct WelroBexError
    {
      public string errorCode;
      public string errorString;
    }

    /// <summary>
    /// Subfile extensions to skip in ProcessFile. They are compared case-insensitively with the
    /// value ZlpPathHelper.GetExtension returns, and unlike Execute, that comparison does not strip
    /// the dot.
    /// </summary>
    private readonly List<string> _excludeExtensions = new List<string>();


    /// <summary>
    /// Returns the live list rather than a copy, so callers can add exclusions after construction.
    /// </summary>
    public List<string> ExcludeExtensions
    {
      get { return _excludeExtensions; }
    }


    /// <summary>
    /// Opens one top-level file, checks its format, extracts it and always closes the extractor.
    /// Setup failures are logged and rethrown as TextExtractorInitException, so ProcessFile never
    /// runs for such a file. Exceptions that ProcessFile lets through, such as
    /// MaliciousArchiveException, pass out of this method after the finally block closes the
    /// extractor.
    /// </summary>
    public override void Execute(string fileName, PerFilePerPatternStat perFilePerPetternStat)
    {
      Extractor extractor = null;
      _numberOfConsecutiveMaliciousArchiveErrors = 0; //for each file set it zero
      try
      {
        logger.Debug("Executing text extraction for file: {0}", fileName);
        try
        {
          // Library flag passed to Open after the format check below.
          int format = welrobex_docfilters.IGR_BODY_AND_META;

          extractor = Welrobex.GetExtractor(fileName);

          // check if format is correct
          int filetype = extractor.getFileType();
          // The cast does not validate the value. An undefined code simply finds no entry in
          // _extensionsByDocumentFormat, so the file counts as correctly typed.
          DocumentFormats documentFormat = (DocumentFormats)filetype;

          string[] extensions = null;


          bool correct = true;

          // GetExtension returns the extension with its dot. Removing it and upper-casing turns
          // "report.pdf" into "PDF", the same form the tables use.
          var extension = ZlpPathHelper.GetExtension(fileName).Replace(".", "");
          var ext = extension.ToUpper();

          List<string> additionalcategory = null;
          // Only a format that is in the table can be judged wrong. Its extension list is then
          // searched, and correct becomes true on the first case-insensitive match.
          if (_extensionsByDocumentFormat.TryGetValue(documentFormat, out extensions))
          {
            correct = false;
            if (extensions != null)
            {
              foreach (string format_ext in extensions)
              {
                if (format_ext.ToUpper() == ext)
                {
                  correct = true;
                  break;
                }
              }
            }
          }

          // Second chance: the caller's extra categories for this format can allow an extension
          // the built-in table lacks.
          if (!correct)
          {
            if (_additionalDocumentCategories != null &&
                _additionalDocumentCategories.TryGetValue(GetEnumDescription(documentFormat), out additionalcategory) &&
                additionalcategory.Contains(ext))
            {
              correct = true;
            }
          }

          // A mismatch is only reported. The file is still opened and scanned below.
          if (!correct)
          {
            if (OnWrongDocumentType != null)
              OnWrongDocumentType(fileName, GetEnumDescription(documentFormat));
          }

          // Opening comes after the type check, so a mismatch is reported even if Open then fails.
          extractor.Open(format);
        }
        catch (ApplicationException ex)
        {
          string strError = "";
          // Library open errors carry a numeric code. These are logged as warnings with the code
          // translated, and a code that becomes IGR_E_PASSWORD also raises
          // OnPasswordProtectedFile.
          if (ex.Message.StartsWith("Error opening document, error code"))
          {
            string exception = UpdateWelroBexException(ex.Message);
            strError = string.Format("Couldn't init extractor for {0}: {1}", fileName, exception);
            logger.Warn(strError);
            if (exception.Contains("IGR_E_PASSWORD"))
            {
              logger.Warn("Password protection error: file {0}", fileName);
              if (OnPasswordProtectedFile != null)
                OnPasswordProtectedFile(fileName);
            }            
          }
          else
          {
            strError = string.Format("Couldn't init extractor for {0}: {1}", fileName, ex.Message);
            logger.Error(strError);

            // Any other ApplicationException is logged as an error together with memory figures.
            // The divider 1048576 (1024 × 1024) converts bytes to megabytes.
            Process proc = Process.GetCurrentProcess();
            int id = Thread.CurrentThread.ManagedThreadId;
            const int divider = 1048576;
            logger.Error(string.Format("[{0}] GC.GetTotalMemory: {1}MB, PrivateMemorySize: {2}MB, VirtualMemorySize: {3}MB, PeakVirtualMemorySize: {4}MB, WorkingSet: {5}MB, PeakWorkingSet: {6}MB", id, GC.GetTotalMemory(false) / divider, proc.PrivateMemorySize64 / divider, proc.VirtualMemorySize64 / divider, proc.PeakVirtualMemorySize64 / divider, proc.WorkingSet64 / divider, proc.PeakWorkingSet64 / divider));
          }          

          // Both branches rethrow. This catch has to come before the general Exception clause, and
          // the exception thrown here is not caught by that sibling clause.
          throw new TextExtractorInitException(strError, ex);
        }
        catch (Exception ex)
        {
          // Covers everything that is not an ApplicationException, including a failure inside
          // getFileType or the category checks. It logs memory figures at Fatal level before
          // rethrowing.
          string strError = string.Format("Unexpected exception on text extraction: {0}", ex);
          logger.Error(strError);

          Process proc = Process.GetCurrentProcess();
          int id = Thread.CurrentThread.ManagedThreadId;
          const int divider = 1048576;
          logger.Fatal(string.Format("[{0}] GC.GetTotalMemory: {1}MB, PrivateMemorySize: {2}MB, VirtualMemorySize: {3}MB, PeakVirtualMemorySize: {4}MB, WorkingSet: {5}MB, PeakWorkingSet: {6}MB", id, GC.GetTotalMemory(false) / divider, proc.PrivateMemorySize64 / divider, proc.VirtualMemorySize64 / divider, proc.PeakVirtualMemorySize64 / divider, proc.WorkingSet64 / divider, proc.PeakWorkingSet64 / divider));
          
          throw new TextExtractorInitException(strError, ex);
        }

        if (extractor != null)
          ProcessFile(fileName, extractor, perFilePerPetternStat);
      }
      finally
      {
        // Close errors are swallowed so that they cannot replace an exception already leaving the
        // try block.
        if (extractor != null)
        {
          try
          {
            extractor.Close();
          }
          catch
          {
          }
        }
      }
    }

   
    /// <summary>
    /// Extracts text from the given extractor, which may be the top-level document or a subfile,
    /// and then walks its subfiles recursively. Text errors are logged and do not stop subfile
    /// processing. Only MaliciousArchiveException and TextExtractorAbortedException escape this
    /// method. Every call shares _chunkBuffer, and the parent has flushed it before its first
    /// subfile is processed.
    /// </summary>
    private void ProcessFile(string filename, Extractor extractor, PerFilePerPatternStat perFilePerPetternStat)
    {
      try
      {
        // Clears any text left by an earlier document or subfile before reading this one.
        _chunkBuffer.Length = 0;

        while (!extractor.getEOF()) // Check if document has finished reading
        {
          // Space left before the buffer reaches its hard MaxCapacity limit.
          int availableBufferSpace = _chunkBuffer.MaxCapacity - _chunkBuffer.Length;
          // Reads at most 32 × 1024 = 32768 characters per call.
          string text = extractor.GetText(32*1024);
          //WELROBEX extractor sometimes returns ASCII(0x0E) code instead of new line(\n), sometimes \r
          text = text.Replace('\x000E', '\n'); //fixes enron/legislation_act_file/50.pst
          // Every carriage return becomes a line feed, so a "\r\n" pair ends up as "\n\n".
          text = text.Replace('\r', '\n');

          int textLength = text.Length;
          // If the new piece does not fit, the buffered text is sent first and the buffer is
          // emptied. For example, with MaxCapacity 100000 and 80000 characters held, a
          // 32768-character piece exceeds the 20000 left: 80000 characters go to OnTextChunk, and
          // the piece starts the next chunk.
          if (textLength > availableBufferSpace)
          {
            if (OnTextChunk != null)
              OnTextChunk(filename, _chunkBuffer.ToString(), perFilePerPetternStat);

            _chunkBuffer.Length = 0;
          }

          _chunkBuffer.Append(text);

        }

        // Sends the remainder after end of file. An empty remainder is not sent.
        if (_chunkBuffer.Length != 0)
        {
          if (OnTextChunk != null)
            OnTextChunk(filename, _chunkBuffer.ToString(), perFilePerPetternStat);
        }
      }
      catch (MaliciousArchiveException)
      {
        // These two exceptions are rethrown unlogged, so that they reach the caller instead of
        // being reported as extraction errors below.
        throw;
      }
      catch (TextExtractorAbortedException)
      {
        throw;
      }
      catch(Exception ex)
      {
        // Coded library errors are only warnings. A password error also raises
        // OnPasswordProtectedFile.
        if (ex.Message.StartsWith("Error opening document, error code"))
        {
          string exception = UpdateWelroBexException(ex.Message);
          string error_string = string.Format("Text extraction error for {0}: {1}", filename, exception);
          logger.Warn(error_string);

          if (exception.Contains("IGR_E_PASSWORD"))
          {
            logger.Warn("Password protection error: file {0}", filename);
            if (OnPasswordProtectedFile != null)
              OnPasswordProtectedFile(filename);
          }
        }
        else if (ex.Message.Contains("Error processing"))
        {
          // "Error processing" messages get the same code translation and password check as open
          // errors.
          string exception = UpdateWelroBexException(ex.Message);
          string error_string = string.Format("Text extraction error for {0}: {1}", filename, exception);
          logger.Warn(error_string);

          if (exception.Contains("IGR_E_PASSWORD"))
          {
            logger.Warn("Password protection error: file {0}", filename);
            if (OnPasswordProtectedFile != null)
              OnPasswordProtectedFile(filename);
          }
        }
        else
        {
          // Any other failure is logged as an error with process memory figures.
          string error_string = string.Format("Text extraction error for {0}: {1}", filename, ex.Message);
          logger.Error(error_string);

          // extraction failed - write diagnostics
          Process proc = Process.GetCurrentProcess();
          int id = Thread.CurrentThread.ManagedThreadId;
          const int divider = 1048576;
          logger.Error(string.Format("[{0}] GC.GetTotalMemory: {1}MB, PrivateMemorySize: {2}MB, VirtualMemorySize: {3}MB, PeakVirtualMemorySize: {4}MB, WorkingSet: {5}MB, PeakWorkingSet: {6}MB", id, GC.GetTotalMemory(false) / divider, proc.PrivateMemorySize64 / divider, proc.VirtualMemorySize64 / divider, proc.PeakVirtualMemorySize64 / divider, proc.WorkingSet64 / divider, proc.PeakWorkingSet64 / divider));
          // Adds the library's own memory report to the process figures above.
          logger.Error(Welrobex.GetMemoryStatus());
        }
      }

      // Runs even if text extraction above failed, so the subfiles of a damaged container are
      // still tried.
      if (ProcessSubfiles)
      {

        // get all the subfiles, if there are any

        try
        {

          // Each subfile is an extractor itself, which is what lets it be passed back into
          // ProcessFile. An exception from any step ends the loop, and later subfiles of this
          // container are skipped.
          for (SubFile subFile = extractor.GetFirstSubFile();
               subFile != null;
               subFile = extractor.GetNextSubFile())
          {
            try
            {

              // Names are chained with ">", so a file inside a nested archive is reported as
              // "outer.zip>inner.zip>file.txt".
              string subdocumentName = subFile.getName();
              logger.Debug("Found subdocument: {0}", filename + ">" + subdocumentName);

              // exclude files with specific extensions
              var extension = ZlpPathHelper.GetExtension(subdocumentName);
              // Stops at the first exclusion entry that matches, ignoring case.
              bool exclude = false;
              foreach (string excludeExtension in _excludeExtensions)
              {
                if (extension.ToUpper() == excludeExtension.ToUpper())
                {
                  exclude = true;
                  break;
                }
              }

              if (!exclude)
              {
                // The recursive call resets _chunkBuffer. That is safe here because this
                // document's text was already sent before the loop began.
                ProcessFile(filename + ">" + subdocumentName, subFile, perFilePerPetternStat);
              }
            }
            finally
            {
              // always close the subfile extractor
              subFile.Close();
            }
          }
        }
        catch (ApplicationException ex)
        {
          // Only this exact message counts toward the limit. Each such message adds one, and the
          // 15th resets the counter and throws MaliciousArchiveException, which stops this file's
          // remaining processing.
          if (ex.Message == "Possible malicious archive, error code 17")
          {
            string errorString = string.Format("Text extraction error during processing subfiles for {0}: {1}", filename, UpdateWelroBexException(ex.Message));
            logger.Warn(errorString);
            _numberOfConsecutiveMaliciousArchiveErrors++;
            if (_numberOfConsecutiveMaliciousArchiveErrors == 15)
            {
              _numberOfConsecutiveMaliciousArchiveErrors = 0;
              throw new MaliciousArchiveException(filename);
            }
          }
          else if (ex.Message.StartsWith("Error opening document, error code"))
          {
            // Any other library error breaks the run, so the counter starts again from zero.
            _numberOfConsecutiveMaliciousArchiveErrors = 0;
            string exception = UpdateWelroBexException(ex.Message);
            string errorString = string.Format("Text extraction error during processing subfiles for {0}: {1}", filename, exception);
            logger.Warn(errorString);
            
            if (exception.Contains("IGR_E_PASSWORD"))
            {
              logger.Warn("Password protection error: file {0}", filename);
              if (OnPasswordProtectedFile != null)
                OnPasswordProtectedFile(filename);
            }            
          }
          else if (ex.Message.Contains("Error processing"))
          {
            _numberOfConsecutiveMaliciousArchiveErrors = 0;
            string exception = UpdateWelroBexException(ex.Message);
            string errorString = string.Format("Text extraction error during processing subfiles for {0}: {1}", filename, exception);
            logger.Warn(errorString);
                
            if (exception.Contains("IGR_E_PASSWORD"))
            {
              logger.Warn("Password protection error: file {0}", filename);
              if (OnPasswordProtectedFile != null)
                OnPasswordProtectedFile(filename);
            }
          }
          else
          {
            // An unrecognized ApplicationException also resets the counter, and is logged with
            // memory figures.
            _numberOfConsecutiveMaliciousArchiveErrors = 0;
            string errorString = string.Format("Text extraction error during processing subfiles for {0}: {1}", filename, ex.Message);
            logger.Error(errorString);

            // extraction failed - write diagnostics
            Process proc = Process.GetCurrentProcess();
            int id = Thread.CurrentThread.ManagedThreadId;
            const int divider = 1048576;
            logger.Error(string.Format("[{0}] GC.GetTotalMemory: {1}MB, PrivateMemorySize: {2}MB, VirtualMemorySize: {3}MB, PeakVirtualMemorySize: {4}MB, WorkingSet: {5}MB, PeakWorkingSet: {6}MB", id, GC.GetTotalMemory(false) / divider, proc.PrivateMemorySize64 / divider, proc.VirtualMemorySize64 / divider, proc.PeakVirtualMemorySize64 / divider, proc.WorkingSet64 / divider, proc.PeakWorkingSet64 / divider));
          }
        }
        catch (MaliciousArchiveException)
        {
          // MaliciousArchiveException, whether thrown above or coming from a nested call, is
          // rethrown. It cannot derive from ApplicationException, or this clause would be
          // unreachable after that one.
          throw;
        }
        catch (Exception ex)
        {
          // Any other exception during subfile processing is logged at Fatal level with memory
          // figures and swallowed. The counter is left unchanged.
          string errorString = string.Format("Unexpected exception on text extraction of subdocument {0}: {1}", filename, ex.Message);
          logger.Fatal(errorString);

          // extraction failed - write diagnostics
          Process proc = Process.GetCurrentProcess();
          int id = Thread.CurrentThread.ManagedThreadId;
          const int divider = 1048576;
          logger.Fatal(string.Format("[{0}] GC.GetTotalMemory: {1}MB, PrivateMemorySize: {2}MB, VirtualMemorySize: {3}MB, PeakVirtualMemorySize: {4}MB, WorkingSet: {5}MB, PeakWorkingSet: {6}MB", id, GC.GetTotalMemory(false) / divider, proc.PrivateMemorySize64 / divider, proc.VirtualMemorySize64 / divider, proc.PeakVirtualMemorySize64 / divider, proc.WorkingSet64 / divider, proc.PeakWorkingSet64 / divider));
        }
      }
    }
  }
}
