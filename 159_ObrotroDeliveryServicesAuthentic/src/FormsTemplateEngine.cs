namespace Obrotro.DeliveryServices.Authentication.Forms.Template
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Web.Razor;
    using System.Xml;
    using Obrotro.DeliveryServices.Authentication.Forms.Template.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
    using Obrotro.DeliveryServices.Localisation.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Microsoft.CSharp;

    /// <summary>
    /// The template engine to load forms definition and compile into c# dependency.
    /// </summary>
    public class FormsTemplateEngine : IDisposable
    {
        #region Constants

        /// <summary>
        /// The default namespace used for all collected compiled templates.
        /// </summary>
        public static readonly string DefaultNamespace = "Obrotro.CompiledForms";

        /// <summary>
        /// The default template extension used to load comilation templates from path.
        /// </summary>
        public static readonly string DefaultTemplateExtension = "tfrm";

        /// <summary>
        /// The default template extension used to load comilation templates from path.
        /// </summary>
        public static readonly string QualifiedDefaultTemplateExtension = "." + DefaultTemplateExtension;

        /// <summary>
        /// The dictionary of images to bitmap content types.
        /// </summary>
        public static readonly Dictionary<string, string> ImageInfo = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "gif", "image/gif" },
                { "jpg", "image/jpeg" },
                { "jpeg", "image/jpeg" },
                { "png", "image/png" },
                { "bmp", "image/x-ms-bmp" }
            };

        #endregion

        #region Fields

        /// <summary>
        /// The dictionary of loaded templates.
        /// </summary>
        protected readonly Dictionary<string, FormsTemplateFactory> Templates;

        /// <summary>
        /// Set only when the local server is a cloud server; it is the folder where cloud builds
        /// write and later load one compiled assembly per template.
        /// </summary>
        private static string compiledCloudLocation;

        /// <summary>
        /// Static, so once any engine calls PreCompileTemplates, every engine in the process may
        /// compile missing cloud templates at runtime instead of throwing.
        /// </summary>
        private static bool runasPreCompiler;

        private bool Disposed;

        /// <summary>
        /// Only created on non-cloud servers; replaced each time LoadTemplateDirectory runs, so a
        /// reload never leaves two watchers raising events.
        /// </summary>
        private FileSystemWatcher TemplateWatcher;

        /// <summary>
        /// Records the directory last watched; reload and rename handlers treat an empty value as
        /// nothing being watched.
        /// </summary>
        private string TemplatePath;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FormsTemplateEngine class.
        /// </summary>
        /// <param name="razorTemplateEngine">The underlying RazorTemplateEngine.</param>
        /// <param name="localiserFactory">The factory for creating localisers for rendering templates.</param>
        protected FormsTemplateEngine(RazorTemplateEngine razorTemplateEngine, ILocaliserFactory localiserFactory)
        {
            // The host passed in fixes the base class, namespace and imports used for every
            // template this engine compiles.
            this.RazorEngine = razorTemplateEngine;
            this.Templates = new Dictionary<string, FormsTemplateFactory>();
            this.LocaliserFactory = localiserFactory;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the underlying Razor Engine.
        /// </summary>
        protected RazorTemplateEngine RazorEngine { get; private set; }

        /// <summary>
        /// Gets the images loaded with the templates, keyed by file name, as data URIs.
        /// </summary>
        public IDictionary<string, string> Images { get; private set; }

        /// <summary>
        /// Gets or sets the LocaliserFactory for all templates rendered by this engine.
        /// </summary>
        public ILocaliserFactory LocaliserFactory { get; set; }

        #endregion

        #region Public Static methods

        /// <summary>
        /// Creates a new FormsTemplateEngine.
        /// </summary>
        /// <param name="localizerFactory">The factory for the creation of localizers for rendering templates.</param>
        /// <returns>The new FormsTemplateEngine.</returns>
        public static FormsTemplateEngine CreateTemplateEngine(ILocaliserFactory localizerFactory = null)
        {
            TraceHelper.Tracer.WriteInformation("Creating Forms Template Engine");

            // The compiled folder is resolved as App_Data\CompiledTemplates under the parent of
            // the folder holding this assembly, for example bin\x.dll gives
            // App_Data\CompiledTemplates beside bin.
            if(ServerInfo.LocalServer.IsCloudServer)
            {
                compiledCloudLocation = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)), @"App_Data\CompiledTemplates");
            }

            // Create the Razor code generator.
            var templateBaseType = typeof(FormsTemplateBase);

            // Setup the Razor engine to generate code.
            var razorEngineHost = new RazorEngineHost(new CSharpRazorCodeLanguage())
                {
                    DefaultBaseClass = templateBaseType.FullName,
                    DefaultNamespace = FormsTemplateEngine.DefaultNamespace,
                    DefaultClassName = "Compiled"
                };

            // Set the default namespace import statements for every compiled template.
            razorEngineHost.NamespaceImports.Add("System");
            // Every generated template can use the requirement helpers such as Credential and
            // Label without its own using directive.
            razorEngineHost.NamespaceImports.Add("Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements");
            var templateBaseNamespace = templateBaseType.Namespace;
            if (!string.IsNullOrEmpty(templateBaseNamespace))
            {
                razorEngineHost.NamespaceImports.Add(templateBaseNamespace);
            }

            // A null localiser factory is allowed; rendering then passes a null localiser to the
            // template.
            return new FormsTemplateEngine(new RazorTemplateEngine(razorEngineHost), localizerFactory);
        }

        /// <summary>
        /// Creates a new FormsTemplateEngine.
        /// </summary>
        /// <param name="localiserFactory">The factory for the creation of localizers for rendering templates.</param>
        /// <param name="templatePath">The path to load the forms templates from.</param>
        /// <returns>The new FormsTemplateEngine.</returns>
        public static FormsTemplateEngine CreateTemplateEngine(ILocaliserFactory localiserFactory, string templatePath)
        {
            var engine = CreateTemplateEngine(localiserFactory);
            // A null or empty path creates an engine with no templates and no watcher, rather than
            // throwing as LoadTemplateDirectory would.
            if(!string.IsNullOrEmpty(templatePath))
            {
                engine.LoadTemplateDirectory(templatePath);
            }

            return engine;
        }

        /// <summary>
        /// Reads the content of a template file.
        /// </summary>
        /// <param name="path">The path to the template.</param>
        public static string ReadTemplate(string path)
        {
            if (!File.Exists(path))
            {
                TraceHelper.Tracer.WriteError("A template does not exist at path: {0}", path);
                // The path itself is used as the parameter name, so callers see the missing file
                // in the exception.
                throw new ArgumentOutOfRangeException(path);
            }

            return File.ReadAllText(path);
        }
        #endregion

        #region Public Member methods

        /// <summary>
        /// Add the name and content of a template to the cache of available templates for this template engine.
        /// </summary>
        /// <param name="templateName">The name of the template used to associate the template with a main policy action.</param>
        /// <param name="templateContent">The content of the main policy action template.</param>
        /// <param name="images">The images to replace placeholders within the template.</param>
        public void AddTemplate(string templateName, string templateContent, IDictionary<string, string> images)
        {
            // Validate input
            if (string.IsNullOrEmpty(templateName))
            {
                throw new ArgumentNullException("templateName");
            }
            // Empty content is refused before compiling, because Razor would otherwise produce a
            // class with no output.
            if (string.IsNullOrEmpty(templateContent))
            {
                TraceHelper.Tracer.WriteError("The template named: {0} is empty.", templateName);
                throw new ArgumentNullException("templateContent");
            }
            // Names are unique per engine; a second add with the same name throws and the first
            // compiled template stays in place.
            if (this.Templates.ContainsKey(templateName))
            {
                // We have already added this template - fail
                TraceHelper.Tracer.WriteError("A template named: {0} has already been added.", templateName);
                throw new ArgumentOutOfRangeException("templateName");
            }

            // Compile the template and add it to the list of loads templates so we can use it when rendering it.
            try
            {
                // Compilation failures are logged and swallowed below, so a broken template is
                // simply absent afterwards and rendering it throws not found.
                var templateFactory = this.CreateFormsTemplateFactory(templateName, templateContent, images);
                this.Templates.Add(templateName, templateFactory);
                TraceHelper.Tracer.WriteInformation("Template: {0} has been successfully added", templateName);
            }
            catch (RazorCompilationException razor)
            {
                LogHelper.LogTemplateCompilationFailed(razor);
            }
            catch (CSharpCompilationException csharp)
            {
                LogHelper.LogTemplateCompilationFailed(csharp);
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteError("[FormsTemplateEngine::AddTemplate] There was a Forms template error adding template: {0}\\r\\n{1}\\r\\nThe exception was: {2}", templateName, templateContent, ex);
            }
        }
        /// <summary>
        /// Determines if a template with the given name has been added for rendering.
        /// </summary>
        /// <param name="templateName">The name of the template to remove from the Templates collection.</param>
        /// <returns>True if the template has already been added.</returns>
        public bool TemplateExists(string templateName)
        {
            return this.Templates.ContainsKey(templateName);
        }

        /// <summary>
        /// Use a template to render the XML by merging the concrete implementation of the model with the template. The
        /// concrete model is determined by matching the name parameter with a predefined mapping of names and nodels.
        /// </summary>
        /// <param name="templateName">The name of the mail template.</param>
        /// <param name="currentCultures">The list of cultures for which the localised text ourght to be rendered.</param>
        /// <param name="model">The model object that defines all modesl public properties referenced by the service template.</param>
        /// <param name="messages">The collection of message objects to show in the prompts for credentials.</param>
        /// <returns>The rendered template with embedded model in Xml.</returns>
        public XmlDocument RenderTemplate(string templateName, IEnumerable<CultureInfo> currentCultures, object model, IEnumerable<FormsMessage> messages = null)
        {
            // Get the template with the given name.
            if(!this.TemplateExists(templateName))
            {
                TraceHelper.Tracer.WriteError("Template named: {0} could not be found at: {1}", templateName, this.TemplatePath);
                throw new ArgumentOutOfRangeException("templateName");
            }

            // Each render creates a fresh template instance from the factory, so no state carries
            // over between requests.
            return this.Templates[templateName].CreateFormsTemplate().Render(
                                                                model,
                                                                this.LocaliserFactory != null ? this.LocaliserFactory.Create(currentCultures) : null,
                                                                messages);
        }

        /// <summary>
        /// Use a template to render the XML by merging the concrete implementation of the model with the template. The
        /// concrete model is determined by matching the name parameter with a predefined mapping of names and nodels.
        /// </summary>
        /// <param name="templateName">The name of the mail template.</param>
        /// <param name="currentCultures">The list of cultures for which the localised text ourght to be rendered.</param>
        /// <param name="renderValues">The dictionary of name to value template placeholder renderings. The dictionary can
        /// have an object or a list (using the List type) as a value to its name dictionary key.</param>
        /// <param name="messages">The collection of message objects to show in the prompts for credentials.</param>
        /// <returns>The rendered template with embedded model in Xml.</returns>
        public XmlDocument RenderTemplate(string templateName, IEnumerable<CultureInfo> currentCultures, IDictionary<string, object> renderValues, IEnumerable<FormsMessage> messages = null)
        {
            // Get the template with the given name.
            if (!this.TemplateExists(templateName))
            {
                TraceHelper.Tracer.WriteError("Template named: {0} could not be found at: {1}", templateName, this.TemplatePath);
                throw new ArgumentOutOfRangeException("templateName");
            }

            return this.Templates[templateName].CreateFormsTemplate().Render(
                                                                renderValues,
                                                                this.LocaliserFactory != null ? this.LocaliserFactory.Create(currentCultures) : null,
                                                                messages);
        }

        /// <summary>
        /// Parses an entire template directory to preload the routing logic behind the start up template and rendering each script
        /// from the template directory so they're preloaded before auth service starts up. This will force the compilation of all scripts
        /// before the service starts up again. This is to be used to preload scripts on cloud deployments as we want to load the
        /// parse routing logic ahead of time and compile all servicing templates.
        /// </summary>
        /// <param name="directoryPath">The path to load the service action templates from.</param>
        public void PreCompileTemplates(string directoryPath)
        {
            // Setting this before loading lets cloud loads compile and write missing assemblies
            // instead of failing on the first one.
            runasPreCompiler = true;
            this.LoadTemplateDirectory(directoryPath);
        }

        /// <summary>
        /// Pre-Loads a directory with names and contents that will load and name a set of templates that can then be
        /// Compiled and prepared as Xml policy actions to be sent back on service request. An example of loading templates
        /// is if StartUp(Locale) = XmlContent, then name by the file name The Locale.SubmitUserNameForm will then compile
        /// XmlContent which can poetentially be used to send back on a service requset for a Starting policy step.
        /// </summary>
        /// <param name="directoryPath">The path to load the service action templates from.</param>
        public void LoadTemplateDirectory(string directoryPath)
        {
            // Load each template in the given directory.
            if (string.IsNullOrEmpty(directoryPath))
            {
                TraceHelper.Tracer.WriteError("A template directory does not exist at path: {0}", directoryPath);
                throw new ArgumentNullException("directoryPath");
            }
            if (!Directory.Exists(directoryPath))
            {
                TraceHelper.Tracer.WriteError("FormsTemplateEngine: The path to the template files does not exist: {0}", directoryPath);
                throw new ArgumentOutOfRangeException("directoryPath");
            }

            TraceHelper.Tracer.WriteInformation("FormsTemplateEngine: Loading Templates from: {0}.", directoryPath);

            // Load all the images from the default directory, and append any given images to look up and copy data from.
            this.Images = FormsTemplateEngine.LoadImages(directoryPath, false);

            // Only the top directory is searched; the file name without extension becomes the
            // template name, for example Logon.tfrm gives Logon.
            foreach (var template in Directory.GetFiles(directoryPath, string.Format("*.{0}", DefaultTemplateExtension), SearchOption.TopDirectoryOnly))
            {
                TraceHelper.Tracer.WriteInformation("   Adding template: {0}", template);
                this.AddTemplate(Path.GetFileNameWithoutExtension(template), FormsTemplateEngine.ReadTemplate(template), this.Images);
            }

            TraceHelper.Tracer.WriteInformation("FormsTemplateEngine: All Templates and images loaded.");

            // Cloud servers load precompiled assemblies, so only non-cloud servers watch the
            // folder for edits.
            if (!ServerInfo.LocalServer.IsCloudServer)
            {
                WatchTemplates(directoryPath);
            }
        }
        #endregion

        #region Public Static Utility methods

        /// <summary>
        /// Gets an Image rendered with the correct Data Uri scheme ready for rendering in an HTML Template.
        /// </summary>
        /// <param name="imageData">The image data to include in the URI.</param>
        /// <param name="mimeType">The mime type of the image data.</param>
        /// <returns>An image data URI.</returns>
        public static string GetImageDataUri(byte[] imageData, string mimeType)
        {
            // Null is returned for empty data or no mime type, so callers must handle a missing
            // image.
            if (null == imageData || imageData.Length == 0 || string.IsNullOrEmpty(mimeType))
            {
                return null;
            }

            // For example three bytes 1,2,3 with image/png give data:image/png;base64,AQID.
            return string.Format("data:{0};base64,{1}", mimeType, Convert.ToBase64String(imageData));
        }

        #endregion

        #region Private Static methods and properties

        /// <summary>
        /// Loads the collection of images from a directory.
        /// </summary>
        /// <param name="directoryPath">The directory containing the images to load.</param>
        /// <param name="includeSubDirectories">True if the images can be loaded from sub directories.</param>
        /// <returns>An enumerable of images.</returns>
        private static IDictionary<string, string> LoadImages(string directoryPath, bool includeSubDirectories = false)
        {
            // Load all the images from the default directory, and append any given images to look up and copy data from.
            return
                ImageInfo.Keys.SelectMany(ImageFiles(directoryPath, includeSubDirectories))
                    .ToDictionary(Path.GetFileName, GetImageDataUriFromFile, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets a closure implementation of the FormsImage file test delegate.
        /// </summary>
        /// <param name="directoryPath">The directory containing the image files.</param>
        /// <param name="includeSubDirectories">True if the images are loaded from sub directories.</param>
        /// <returns>The closure test delegate.</returns>
        private static Func<string, IEnumerable<string>> ImageFiles(string directoryPath, bool includeSubDirectories)
        {
            // The returned function captures the directory and search option so SelectMany can run
            // it once per image extension.
            return
                ext =>
                Directory.GetFiles(directoryPath, string.Format("*.{0}", ext), includeSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Turns an image from a file to a data Uri that can be injected into an HTML template.
        /// </summary>
        /// <param name="filePath">The path to the image file.</param>
        /// <returns>A data Uri with mime type embedded.</returns>
        private static string GetImageDataUriFromFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return null;
            if (!File.Exists(filePath))
                return null;
            var extension = Path.GetExtension(filePath);
            if (string.IsNullOrEmpty(extension))
                return null;
            // The leading dot is dropped so the extension matches the ImageInfo keys, for example
            // .PNG becomes PNG and maps to image/png.
            if (extension.Length > 0 && extension.StartsWith("."))
                extension = extension.Substring(1);

            TraceHelper.Tracer.WriteInformation("Converting image to data Uri from: {0}", filePath);
            // Only files found through an ImageInfo extension reach here, so the lookup always
            // finds a key.
            return GetImageDataUri(File.ReadAllBytes(filePath), ImageInfo[extension]);
        }
        #endregion

        #region Instance methods

        /// <summary>
        /// Creates a new template factory from the given template.
        /// </summary>
        /// <param name="templateName">The name of the template.</param>
        /// <param name="templateContent">The template content.</param>
        /// <param name="images">The images to replace placeholders within the template.</param>
        /// <exception cref="Template.RazorCompilationException">Thrown if the template has invalid razor mark-up.</exception>
        /// <exception cref="Template.CSharpCompilationException">Thrown if the template csharp code dom code does not compile.</exception>
        /// <returns>A compiled template factory.</returns>
        private FormsTemplateFactory CreateFormsTemplateFactory(string templateName, string templateContent, IDictionary<string, string> images)
        {
            GeneratorResults razorResult;

            // On cloud servers a precompiled assembly is preferred; the compiled class name must
            // be the default namespace plus the template name.
            if (ServerInfo.LocalServer.IsCloudServer)
            {
                // On Cloud this should always be precompiled using template compiler. So try to load precompiled version before trying to compile template at runtime.

                var compiledTemplatePath = Path.Combine(compiledCloudLocation, templateName + ".dll");

                if (File.Exists(compiledTemplatePath))
                {
                    TraceHelper.Tracer.WriteInformation("Loading pre-compiled template {0} for cloud StoreFront", compiledTemplatePath);
                    // LoadFrom keeps the assembly loaded for the life of the process; a file
                    // replaced later is not picked up without a restart.
                    return new FormsTemplateFactory(Assembly.LoadFrom(compiledTemplatePath), string.Format("{0}.{1}", FormsTemplateEngine.DefaultNamespace, templateName), images);

                }
                else
                {
                    // If not run from the template precompiler then throw template not found exception.
                    if (!runasPreCompiler)
                    {
                        // Outside precompilation a missing cloud assembly is fatal for that
                        // template; AddTemplate logs the error and skips it.
                        var message = string.Format("Pre-compiled template {0} for cloud StoreFront not found.", compiledTemplatePath);
                        TraceHelper.Tracer.WriteError(message);
                        throw new FileNotFoundException(message, compiledTemplatePath);
                    }
                    TraceHelper.Tracer.WriteVerbose("Pre-compiled template {0} for cloud StoreFront not found so will be compile now", compiledTemplatePath);
                }
            }

            // Get the language byte code from the template razor language spec.
            using (TextReader templateReader = new StringReader(templateContent))
            {
                // The template name is passed as the class name, so it must be a valid C#
                // identifier for the generated code to compile.
                razorResult = this.RazorEngine.GenerateCode(
                    templateReader,
                    templateName,
                    DefaultNamespace,
                    string.Format("{0}.{1}", templateName, DefaultTemplateExtension));
            }

            if (!razorResult.Success)
            {
                throw new RazorCompilationException(templateName, templateContent, razorResult.ParserErrors);
            }

            // Create the C# compiler.
            var cSharpCodeProvider = new CSharpCodeProvider();

            // The C# source is produced only so a compile failure can report the generated code
            // alongside the template.
            string generatedCode;
            using (var stringWriter = new StringWriter())
            {
                cSharpCodeProvider.GenerateCodeFromCompileUnit(razorResult.GeneratedCode, stringWriter, new CodeGeneratorOptions());
                generatedCode = stringWriter.GetStringBuilder().ToString();
            }


            // Compile the code from the byte code generated from the razor template language spec.
            CompilerResults compilerResults;
            if (ServerInfo.LocalServer.IsCloudServer)
            {
                // Cloud compilation writes the assembly to disk so later starts can load it
                // instead of recompiling.
                compilerResults = cSharpCodeProvider.CompileAssemblyFromDom(GenerateCloudCompilerParameters(templateName, compiledCloudLocation), razorResult.GeneratedCode);
            }
            else
            {
                compilerResults = cSharpCodeProvider.CompileAssemblyFromDom(GenerateCompilerParameters(), razorResult.GeneratedCode);
            }

            // Only errors fail the build; warnings alone still produce a usable assembly.
            if (compilerResults.Errors.HasErrors)
            {
                throw new CSharpCompilationException(templateName, templateContent, generatedCode, compilerResults.Errors);
            }

            // Create and return a closure implementation of the FormsTemplateFactory delegate.
            return new FormsTemplateFactory(compilerResults.CompiledAssembly, string.Format("{0}.{1}", FormsTemplateEngine.DefaultNamespace, templateName), images);
        }

        /// <summary>
        /// Gets a complier parameter for the FormsTemplateBase object.
        /// </summary>
        /// <returns>A new CompilerParameter object.</returns>
        private static CompilerParameters GenerateCompilerParameters()
        {
            // The only reference is the assembly holding FormsTemplateBase, turned from a file URI
            // into a local path, so templates can use only types reachable from it and the
            // framework.
            return new CompilerParameters(new[] { new Uri(typeof(FormsTemplateBase).Assembly.CodeBase).LocalPath })
                {
                    // Local compiles stay in memory and are rebuilt on every load or reload.
                    GenerateExecutable = false,
                    GenerateInMemory = true
                };
        }

        /// <summary>
        /// Gets a complier parameter for the FormsTemplateBase object.
        /// </summary>
        /// <returns>A new CompilerParameter object.</returns>
        private static CompilerParameters GenerateCloudCompilerParameters(String templateName, String compileLocation)
        {
            // Create the location to store the Application compiled templates if it's not already been created
            if (!Directory.Exists(compileLocation))
            {
                // The output folder must exist before the compiler can write the assembly into it.
                Directory.CreateDirectory(compileLocation);
            }

            return new CompilerParameters(new[] { new Uri(typeof(FormsTemplateBase).Assembly.CodeBase).LocalPath })
            {
                // The output file name matches the path CreateFormsTemplateFactory looks for,
                // templateName.dll, so the next cloud start finds it.
                GenerateExecutable = false,
                GenerateInMemory = false,
                OutputAssembly = Path.Combine(compileLocation, templateName + ".dll")
            };
        }
        #endregion

        #region IDisposable implementation

        /// <summary>
        /// IDisposable implementation method for disposing all active objects created by this factory.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose pattern implementation for abstract base class that disposes the content of Templates.
        /// </summary>
        /// <param name="disposing">True if being called explicitly rather than through the GC.
        /// Suppresses member methods that throw exceptions if disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first.
            if (this.Disposed)
                return;

            if (disposing && this.TemplateWatcher != null)
            {
                // Events are stopped before disposing so no reload starts while the watcher is
                // torn down.
                this.TemplateWatcher.EnableRaisingEvents = false;
                this.TemplateWatcher.Dispose();
            }

            this.TemplateWatcher = null;

            this.Disposed = true;
        }
        #endregion

        #region Watch for template updates when running on local servers

        /// <summary>
        /// Watches the file system for updates to templates
        /// </summary>
        private void WatchTemplates(string templatePath)
        {
            // Init the watcher
            this.DisposeTemplateWatcher(true);
            // The path is stored before the watcher is started so handlers always see the
            // directory they watch.
            this.TemplatePath = templatePath;
            this.TemplateWatcher = new FileSystemWatcher
            {
                Path = templatePath,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite,
                Filter = string.Empty
            };
            // Created events are not handled; a new file triggers a reload only through the
            // Changed event that follows its write.
            this.TemplateWatcher.Changed += this.OnTemplatesChanged;
            this.TemplateWatcher.Deleted += this.OnTemplatesDeleted;
            this.TemplateWatcher.Renamed += this.OnTemplatesRenamed;

            // Start watching for updated
            this.TemplateWatcher.EnableRaisingEvents = true;
            TraceHelper.Tracer.WriteInformation("   Watching for template changes at: {0}", TemplatePath);
        }

        /// <summary>
        /// Determines if a file event requires a reload of all templates in the watched template directory.
        /// </summary>
        /// <param name="filePath">The file path associated with the file system event.</param>
        /// <returns>True if all templates in the template directory ought to be reloaded.</returns>
        private bool ReloadTemplatesRequired(string filePath)
        {
            // If the directory path is empty there are no templates being watched so no point in re-loading.
            if (string.IsNullOrEmpty(this.TemplatePath))
                return false;

            // Only interested in the file path.
            if (string.IsNullOrEmpty(filePath))
                return false;

            TraceHelper.Tracer.WriteVerbose("Does the template directory: {0} need reloading after change to the file: {1}", this.TemplatePath, filePath);

            // Reload templates if the template or image for a template has changed.
            var reload = filePath.EndsWith(FormsTemplateEngine.QualifiedDefaultTemplateExtension, StringComparison.InvariantCultureIgnoreCase);
            // Changes to any file with an image extension also reload, because images are embedded
            // into every template at load time.
            if (!reload && ImageInfo.Keys.Any(imageExt => filePath.EndsWith("." + imageExt, StringComparison.InvariantCultureIgnoreCase)))
            {
                reload = true;
            }

            return reload;
        }

        /// <summary>
        /// Reloads the content and images for every template in the watched directory.
        /// </summary>
        private void ReloadTemplates()
        {
            // This runs on the watcher thread, while renders may run on other threads.
            TraceHelper.Tracer.WriteInformation("Reloading templates from the directory: {0}", this.TemplatePath);

            // Don't let templates change while we're loading them.
            lock (this)
            {
                // Clearing drops all templates, so renders between here and the end of loading
                // throw not found.
                this.Templates.Clear();
            }

            // Loading again also replaces the watcher, disposing the one whose event is running
            // now.
            this.LoadTemplateDirectory(TemplatePath);

            // Log event so that it appears in the event viewer log.
            LogHelper.LogTemplatesReloaded(this.TemplatePath);
        }

        /// <summary>
        /// The event handler for the template directory watcher change file event. It fires when a
        /// user updates a template by saving to disk.
        /// </summary>
        /// <param name="source">The file changed event source object.</param>
        /// <param name="e">The source object change event arguments.</param>
        private void OnTemplatesChanged(object source, FileSystemEventArgs e)
        {
            // Only the file name is checked, so changes to files with other extensions are
            // ignored.
            if(!ReloadTemplatesRequired(e.Name))
            {
                return;
            }

            this.ReloadTemplates();
        }

        /// <summary>
        /// The event handler for the template directory watcher rename file event. It fires when a
        /// user renames a file in the template directory.
        /// </summary>
        /// <param name="source">The file renamed event source object.</param>
        /// <param name="e">The source object file renamed event arguments.</param>
        private void OnTemplatesRenamed(object source, RenamedEventArgs e)
        {
            TraceHelper.Tracer.WriteVerbose("Rename detected in template directory: {0} from file: {1} to {2}", this.TemplatePath, e.OldFullPath, e.FullPath);

            // Only reload templates if the new name or path is a template name or an associated image name.
            if (this.ReloadTemplatesRequired(e.OldName) || this.ReloadTemplatesRequired(e.Name))
            {
                this.ReloadTemplates();
            }
        }


        /// <summary>
        /// The event handler for the template directory watcher delete file event. It fires when a
        /// user deletes a file from the template directory.
        /// </summary>
        /// <param name="source">The file deleted event source object.</param>
        /// <param name="e">The source object file deleted event arguments.</param>
        private void OnTemplatesDeleted(object source, FileSystemEventArgs e)
        {
            // If the directory path is empty there are no templates to delete.
            if (string.IsNullOrEmpty(this.TemplatePath))
            {
                return;
            }

            // Only interested in events related to a file path.
            if (string.IsNullOrEmpty(e.Name))
            {
                return;
            }

            TraceHelper.Tracer.WriteVerbose("File: {0} deleted in template directory: {1}", e.FullPath, this.TemplatePath);

            // Only reload templates if the new name or path is a template name or an associated image name.
            if (this.ReloadTemplatesRequired(e.Name))
            {
                this.ReloadTemplates();
            }
        }

        /// <summary>
        /// Disposes of the file template watcher.
        /// </summary>
        /// <param name="disposing">True if the object it being disposed rather than finalized.</param>
        private void DisposeTemplateWatcher(bool disposing)
        {
            // Kill the current watcher.
            if (disposing && this.TemplateWatcher != null)
            {
                this.TemplateWatcher.EnableRaisingEvents = false;
                this.TemplateWatcher.Dispose();
            }
            this.TemplateWatcher = null;
        }
        #endregion
    }
}
