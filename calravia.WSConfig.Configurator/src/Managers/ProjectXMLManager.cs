/*
 * Holds the one project the configurator edits, builds it from XML and writes it back to disk.
 * GetInstance lazily creates a shared manager. SetTmpXmlResources loads the working XML from the
 * temp folder, running the embedded conversion rules on it first when they exist. InitProject
 * resets the project and builds it either from that temp document, when the name is empty, or from
 * the template embedded in the resources assembly. It then forwards the project's modification
 * event as XMLModified. Save writes the project's parsed XML inside the "configuratore" element of
 * a fresh template copy, as UTF-8 in the configurator folder.
 */
using System;
using calravia.WSConfig.Common.StaticManagers;
using calravia.common.Exceptions;
using System.Xml;
using System.IO;
using System.Reflection;
using calravia.WSConfig.Configurator.Project;

namespace calravia.WSConfig.Configurator.Managers
{
  internal class ProjectXMLManager
  {
    #region Fields

    /// <summary>
    /// Raised for each project modification; a subscriber must be attached by then, because
    /// _project_ProjectModified throws GenericException when there is none.
    /// </summary>
    internal event XMLModifiedEventHandler XMLModified;

    #endregion

    #region Constructors

    public ProjectXMLManager()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// The lock ensures concurrent first calls still create a single shared instance.
    /// </summary>
    internal static ProjectXMLManager GetInstance()
    {
      lock (ProjectXMLManager._lockObj)
      {
        if (ProjectXMLManager._instance == null)
          ProjectXMLManager._instance = new ProjectXMLManager();

        return ProjectXMLManager._instance;
      }
    }

    /// <summary>
    /// Clears the shared reference without taking the lock; the next GetInstance returns a new
    /// manager with no project and no temp document.
    /// </summary>
    internal static void ReleaseInstance()
    {
      ProjectXMLManager._instance = null;
    }

    internal void InitProject(string projectName)
    {
      WSConfigProject.ResetProject();

      this._project = WSConfigProject.GetInstance(projectName);

      this._project.AppName = AppAttributes.SoftwareFriendlyName;
      this._project.AppVersion = string.Format("{0}.{1}.{2}",
        new Version(System.Windows.Forms.Application.ProductVersion).Major, new Version(System.Windows.Forms.Application.ProductVersion).Minor, new Version(System.Windows.Forms.Application.ProductVersion).Build);

      // An empty name builds from the document loaded by SetTmpXmlResources, so that method has to
      // run first; otherwise Build receives a null document.
      if (string.IsNullOrEmpty(projectName))
      {
        this._project.Build(this._tmpXmlDocument, false);
      }
      else
      {
        this._project.Build(GetXmlDefaultResources(), true);
      }
      // Subscription happens after Build, so any ProjectModified raised during Build is not
      // forwarded as XMLModified.
      this.AssignEventhandlers();
    }

    /// <summary>
    /// Throws ProjectNotInitialized until InitProject has run at least once.
    /// </summary>
    internal WSConfigProject GetProject()
    {
      if (this._project == null)
        throw new BTException(BTExceptionCodes.ProjectNotInitialized);

      return this._project;
    }

    private void AssignEventhandlers()
    {
      this._project.ProjectModified += new WSConfigProject.ProjectModifiedEventHandler(_project_ProjectModified);
    }

    private void _project_ProjectModified()
    {
      if (this.XMLModified == null)
        throw new BTException(BTExceptionCodes.GenericException);
      
      this.XMLModified();
    }

    /// <summary>
    /// Starts from a fresh copy of the embedded template on every save and replaces the whole inner
    /// XML of its "configuratore" element. It needs InitProject first, since _project is used
    /// directly.
    /// </summary>
    internal void Save()
    {
      XmlDocument doc = GetXmlDefaultResources();

      string node = this._project.Parse();
      doc.SelectSingleNode("configuratore").InnerXml = node;

      string confPath = Path.Combine(AppFolderManager.GetFolder(FolderTypes.configuratorFolder), AppAttributes.ConfXml);

      calravia.common.utils.BTUtil.WriteXMLToFile(doc, confPath, calravia.common.utils.BTUtil.XMLSupportedEncoding.UTF8, false);
    }

    /// <summary>
    /// Reads the ConfXml resource from the resources assembly beside the executable. Every failure,
    /// including a missing assembly or a missing resource stream, is logged and rethrown as
    /// ResourcesLoadingError.
    /// </summary>
    private XmlDocument GetXmlDefaultResources()
    {
      try
      {
        string dllPath = Path.Combine(System.Windows.Forms.Application.StartupPath, AppAttributes.ResourcesDllName);
        string resPath = AppAttributes.ConfXml;

        if (!File.Exists(dllPath))
          throw new BTException(BTExceptionCodes.ResourcesNotFound);

        Assembly asm = Assembly.LoadFile(dllPath);
        XmlDocument xmlDoc = new XmlDocument();

        using (StreamReader sr = new StreamReader(asm.GetManifestResourceStream(resPath)))
          xmlDoc.LoadXml(sr.ReadToEnd());

        return xmlDoc;
      }
      catch (Exception ex)
      {
        LogManager.LogException(ex, "[ProjectXMLManager][GetXmlDefaultResources]");
        throw new BTException(BTExceptionCodes.ResourcesLoadingError);
      }
    }

    /// <summary>
    /// Copies the embedded "conversion.xml" to destPath and returns true. It returns false when the
    /// assembly has no such resource, and other failures become ResourcesLoadingError.
    /// </summary>
    private bool GetXmlConversionFile(string destPath)
    {
      try
      {
        string dllPath = Path.Combine(System.Windows.Forms.Application.StartupPath, AppAttributes.ResourcesDllName);

        if (!File.Exists(dllPath))
          throw new BTException(BTExceptionCodes.ResourcesNotFound);

        Assembly asm = Assembly.LoadFile(dllPath);

        Stream convStream = asm.GetManifestResourceStream("conversion.xml");

        if (convStream != null)
        {
          using (StreamReader sr = new StreamReader(convStream))
            File.WriteAllText(destPath, sr.ReadToEnd());

          return true;
        }
        
        return false;
      }
      catch (Exception ex)
      {
        LogManager.LogException(ex, "[ProjectXMLManager][GetXmlConversionFile]");
        throw new BTException(BTExceptionCodes.ResourcesLoadingError);
      }
    }

    /// <summary>
    /// The converter runs only when conversion rules exist and Control returns true.
    /// </summary>
    internal void SetTmpXmlResources()
    {
      //Use the xml file which is already in the temp folder

      _tmpXmlDocument = new XmlDocument();

      string sourcePath = Path.Combine(AppFolderManager.GetFolder(FolderTypes.TempFolder), AppAttributes.ConfXml);
      string destPath = Path.Combine(AppFolderManager.GetFolder(FolderTypes.TempFolder), "conversion.xml");

      if (GetXmlConversionFile(destPath))
      {
        calravia.common.BTXmlConverter.BTXmlConverter btControl = new calravia.common.BTXmlConverter.BTXmlConverter();
        btControl.Init(sourcePath, AppFolderManager.GetFolder(FolderTypes.TempFolder), destPath, calravia.WSConfig.Configurator.Resources.Languages.Lang.ResXResourceManager);
        if (btControl.Control())
        {
          btControl.Convert();
        }
      }
      

      // The temp file is read after the converter has run, so the document holds whatever the
      // converter left in it.
      using (StreamReader sr = new StreamReader(sourcePath))
      {
        _tmpXmlDocument.LoadXml(sr.ReadToEnd());
      }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Guards only the creation of the shared instance.
    /// </summary>
    private static readonly object _lockObj = new object();
    private static ProjectXMLManager _instance;
    private WSConfigProject _project;
    private XmlDocument _tmpXmlDocument;

    #endregion
  }
}
