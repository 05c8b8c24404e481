/*
 * Sends trace calls into an external LogInstance type that is loaded by name at run time, with no
 * compile-time reference to its assembly. The static constructor finds that type and uses
 * DynamicMethod and Reflection.Emit to build four shared delegates: one creates a LogInstance, one
 * calls its non-public Trace, one tests whether its only sink is a CdfLogSink, and one swaps a
 * CdfLogSink for a generated subclass that writes through LogInstanceCdfProvider. Each delegate
 * starts as a method that does nothing or returns null or false, and stays that way when a lookup
 * fails. InitializeProvider then creates the per-instance LogInstance and picks the sink
 * arrangement, and every Trace method and ListenerWrite forward through s_write.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    public class LogInstanceProvider : CtxTraceListener, ITraceProvider, ITraceProviderInfo
    {
        private const TypeAttributes NestedPrivateSealedClass = TypeAttributes.Sealed;

        /// <summary>
        /// Holds the LogInstance created in InitializeProvider, or null when the type could not be
        /// loaded. It is the target object of every s_write call.
        /// </summary>
        private object m_logInstance;

        /// <summary>
        /// These static delegates are shared by all instances and filled once by the static
        /// constructor. Each holds one of the do-nothing methods below until its emission succeeds.
        /// </summary>
        private static readonly WriteDelegate s_write;
        /// <summary>
        /// An empty array that gives the single-message overloads a non-null args value to pass to
        /// Trace.
        /// </summary>
        private static readonly object[] NoArgs;
        private static readonly CreateDelegate s_create;
        private static readonly IsCdfOnlyDelegate s_isCdfOnly;
        private static readonly TryReplaceCdfLogSink s_tryReplaceCdfLog;

        /// <summary>
        /// The LogInstance is typed as object in every delegate because its real type is only known
        /// at run time.
        /// </summary>
        private delegate object CreateDelegate(string cdfModuleName, string cdfModuleGuid);
        private delegate bool IsCdfOnlyDelegate(object logInstance);
        private delegate bool TryReplaceCdfLogSink(object logInstance, string cdfModuleName, string cdfModuleGuid);
        private delegate void WriteDelegate(object logInstance, int category, int level, string message, object[] args);

        /// <summary>
        /// These are the defaults, kept when loading fails and restored on any exception: writing
        /// does nothing, creation yields null, and IsCdfOnly and the sink swap report false.
        /// </summary>
        private static void NoOpWrite(object logInstance, int category, int level, string message, object[] args)
        {
        }

        private static object NullCreate(string cdfModuleName, string cdfModuleGuid)
        {
            return null;
        }

        private static bool FalseIsCdfOnly(object logInstance)
        {
            return false;
        }

        private static bool FalseTryReplaceCdfLogSink(object logInstance, string cdfModuleName, string cdfModuleGuid)
        {
            return false;
        }

        public LogInstanceProvider()
        {
        }

        public LogInstanceProvider(string name)
            : base(name)
        {
        }

        static LogInstanceProvider()
        {
            // The defaults are assigned before the try, so every field holds a callable delegate
            // even if the very first lookup throws.
            s_create = NullCreate;
            s_write = NoOpWrite;

            s_isCdfOnly = FalseIsCdfOnly;
            s_tryReplaceCdfLog = FalseTryReplaceCdfLogSink;
            try
            {
                NoArgs = new object[0];

                // While the LogInstance type loads, any request for an assembly whose name starts
                // with "Obrotro.Diagnostics.Tracing," is answered with this assembly. Other names
                // get null, so normal resolution continues.
                ResolveEventHandler earlyAssemblyResolve = (sender, args) =>
                {
                    return args.Name.StartsWith("Obrotro.Diagnostics.Tracing,", StringComparison.OrdinalIgnoreCase)
                        ? typeof(LogInstanceProvider).Assembly : null;
                };
                
                Type logInstanceType = null;
                try
                {
                    // The handler is attached only around this GetType call and removed in
                    // finally, so it does not stay registered in the domain.
                    AppDomain.CurrentDomain.AssemblyResolve += earlyAssemblyResolve;
                    logInstanceType = Type.GetType("Obrotro.Fma.Sdk.Utilities.LogInstance, FMAUtils, PublicKeyToken=a80ce61cfbf8b47a");
                }
                finally
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= earlyAssemblyResolve;
                }
                // A missing type is not treated as an error: an information message is traced and
                // the constructor returns with the defaults in place. IsAvailable is then false
                // and every trace call does nothing.
                if (logInstanceType == null)
                {
                    var traceMessage = string.Format(CultureInfo.CurrentCulture, 
                        "Type is unavailable: \"{0}\"", 
                        "Obrotro.Fma.Sdk.Utilities.LogInstance, FMAUtils, PublicKeyToken=a80ce61cfbf8b47a");

                    TraceModules.System.TraceInformation(traceMessage);
                    return;
                }
                // If the three-string constructor is missing, the exception below reaches the
                // outer catch, which resets all delegates.
                var logInstanceConstructor = logInstanceType.GetConstructor(new Type[] { typeof(string), typeof(string), typeof(string) });

                if (logInstanceConstructor == null)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture, 
                        "Unable to find constructor: \"public LogInstance(string baseModuleName, string cdfModuleName, string cdfModuleGuid)\" in type: \"{0}\" loaded from: \"{1}\"",
                        logInstanceType.AssemblyQualifiedName, logInstanceType.Assembly.Location));
                }

                // LogInstance logInstance = new LogInstance(moduleName, moduleName, moduleGuid);

                DynamicMethod createLogInstance = new DynamicMethod("LogInstance.New", typeof(object), new Type[] { typeof(string), typeof(string) });
                ILGenerator createLogInstanceIL = createLogInstance.GetILGenerator();

                // Argument 0 is loaded twice, so the module name fills both of the first two
                // constructor parameters. For example, s_create("Net", g) builds new
                // LogInstance("Net", "Net", g).
                createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                createLogInstanceIL.Emit(OpCodes.Ldarg_1);
                createLogInstanceIL.Emit(OpCodes.Newobj, logInstanceConstructor);
                createLogInstanceIL.Emit(OpCodes.Ret);

                s_create = (CreateDelegate)createLogInstance.CreateDelegate(typeof(CreateDelegate));

                // void logInstance.Trace(string message, params object[] args);

                var trace = logInstanceType.GetMethod("Trace", BindingFlags.NonPublic | BindingFlags.Instance);
                // If no such Trace method exists, GetParameters throws; if it has fewer than five
                // parameters, the indexing throws. Either way the outer catch resets all
                // delegates. Only parameters 3 and 4 are checked.
                var traceParameters = trace.GetParameters();
                if (traceParameters[3].ParameterType != typeof(string)
                    || traceParameters[4].ParameterType != typeof(object[]))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture, 
                        "Unexpected signature in method: \"{0}\" in type: \"{1}\" loaded from: \"{2}\"\n\nExpected args 3 and 4 to be: string message, params object[] args",
                        trace, logInstanceType.AssemblyQualifiedName, logInstanceType.Assembly.Location));
                }
                // The method is attached to the LogInstance type with visibility checks skipped,
                // which is what allows it to call the non-public Trace.
                createLogInstance = new DynamicMethod(
                    "LogInstance.Trace",
                    typeof(void),
                    new Type[] { typeof(object), typeof(int), typeof(int), typeof(string), typeof(object[]) },
                    logInstanceType,
                    true);
                createLogInstanceIL = createLogInstance.GetILGenerator();

                createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                // Trace's first parameter receives null, and the wrapper's category, level,
                // message and args fill parameters 1 to 4. For example, s_write(li, 64, 1, "x",
                // NoArgs) calls li.Trace(null, 64, 1, "x", NoArgs).
                createLogInstanceIL.Emit(OpCodes.Ldnull);
                createLogInstanceIL.Emit(OpCodes.Ldarg_1);
                createLogInstanceIL.Emit(OpCodes.Ldarg_2);
                createLogInstanceIL.Emit(OpCodes.Ldarg_3);
                // There is no Ldarg_4 opcode, so the general Ldarg with operand 4 loads the args
                // array.
                createLogInstanceIL.Emit(OpCodes.Ldarg, 4);
                // Callvirt is used when Trace is virtual, so an override is dispatched; otherwise
                // a direct call is emitted.
                createLogInstanceIL.EmitCall(trace.IsVirtual ? OpCodes.Callvirt : OpCodes.Call, trace, null);
                createLogInstanceIL.Emit(OpCodes.Ret);

                s_write = (WriteDelegate)createLogInstance.CreateDelegate(typeof(WriteDelegate));

                // Both variables stay null unless their lookups succeed, and together they gate
                // the sink-replacement emission further down.
                FieldInfo traceSinks = null;
                Type cdfLogSinkType = null;
                // A failure in this block is traced as an error but leaves s_create and s_write in
                // place; only s_isCdfOnly keeps its false-returning default.
                try
                {
                    traceSinks = logInstanceType.GetField("traceSinks", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (traceSinks == null)
                    {
                        throw new InvalidOperationException("Unable to get field: \"LogInstance.traceSinks\"");
                    }
                    cdfLogSinkType = Type.GetType("Obrotro.Fma.Sdk.Utilities.LogInstance+CdfLogSink, FMAUtils, PublicKeyToken=a80ce61cfbf8b47a");
                    if (cdfLogSinkType == null)
                    {
                        throw new InvalidOperationException(
                            string.Format(CultureInfo.CurrentCulture, "Unable to get type: \"{0}\"", "Obrotro.Fma.Sdk.Utilities.LogInstance+CdfLogSink, FMAUtils, PublicKeyToken=a80ce61cfbf8b47a"));
                    }

                    // The emitted check returns true only when traceSinks holds exactly one
                    // element and that element is a CdfLogSink or derives from it. Two sinks
                    // return false at the length test, a single sink of another kind returns
                    // false, and a single CdfLogSink returns true.
                    createLogInstance = new DynamicMethod("LogInstance.IsCdfOnly", typeof(bool), new Type[] { typeof(object) }, logInstanceType, true);
                    createLogInstanceIL = createLogInstance.GetILGenerator();
                    var returnFalse = createLogInstanceIL.DefineLabel();
                    createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                    createLogInstanceIL.Emit(OpCodes.Ldfld, traceSinks);
                    createLogInstanceIL.Emit(OpCodes.Ldlen);
                    createLogInstanceIL.Emit(OpCodes.Conv_I4);
                    createLogInstanceIL.Emit(OpCodes.Ldc_I4_1);
                    // The branch goes to the false return whenever the length is not 1, including
                    // an empty array.
                    createLogInstanceIL.Emit(OpCodes.Bne_Un_S, returnFalse);
                    createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                    createLogInstanceIL.Emit(OpCodes.Ldfld, traceSinks);
                    createLogInstanceIL.Emit(OpCodes.Ldc_I4_0);
                    createLogInstanceIL.Emit(OpCodes.Ldelem_Ref);
                    createLogInstanceIL.Emit(OpCodes.Isinst, cdfLogSinkType);
                    createLogInstanceIL.Emit(OpCodes.Ldnull);
                    // Isinst yields the element or null. The unsigned compare against null gives 1
                    // for any non-null reference and 0 for null, and that value is returned as the
                    // bool.
                    createLogInstanceIL.Emit(OpCodes.Cgt_Un);
                    createLogInstanceIL.Emit(OpCodes.Ret);
                    createLogInstanceIL.MarkLabel(returnFalse);
                    createLogInstanceIL.Emit(OpCodes.Ldc_I4_0);
                    createLogInstanceIL.Emit(OpCodes.Ret);

                    s_isCdfOnly = (IsCdfOnlyDelegate)createLogInstance.CreateDelegate(typeof(IsCdfOnlyDelegate));
                }
                catch (Exception ex)
                {
                    TraceModules.System.TraceError(ex.ToString());
                }

                // Replacement is emitted only when both the field and the CdfLogSink type were
                // found. This still runs even if building the IsCdfOnly delegate itself failed
                // after those lookups.
                if (traceSinks != null && cdfLogSinkType != null)
                {
                    try
                    {
                        var logSinkType = Type.GetType("Obrotro.Fma.Sdk.Utilities.LogInstance+LogSink, FMAUtils, PublicKeyToken=a80ce61cfbf8b47a");

                        if (logSinkType == null)
                        {
                            throw new InvalidOperationException(
                                string.Format(CultureInfo.CurrentCulture, "Unable to get type: \"{0}\"", "Obrotro.Fma.Sdk.Utilities.LogInstance+LogSink, FMAUtils, PublicKeyToken=a80ce61cfbf8b47a"));
                        }

                        // The generated subclass lives in a separate dynamic assembly, so it can
                        // derive from LogSink only when LogInstance and its nested LogSink are
                        // public. Otherwise nothing is emitted and s_tryReplaceCdfLog keeps
                        // returning false.
                        if (logInstanceType.IsPublic && logSinkType.IsNestedPublic)
                        {
                            var logSourceModuleType = Type.GetType("Obrotro.Fma.Sdk.Utilities.LogSourceModule, FMAUtils, PublicKeyToken=a80ce61cfbf8b47a");
                            if (logSourceModuleType == null)
                            {
                                throw new InvalidOperationException(
                                    string.Format(CultureInfo.CurrentCulture, "Unable to get type: \"{0}\"", "Obrotro.Fma.Sdk.Utilities.LogSourceModule, FMAUtils, PublicKeyToken=a80ce61cfbf8b47a"));
                            }

                            // The type of Trace's second parameter is reused as the second
                            // parameter type of the Enabled and Trace overrides, so their
                            // signatures match the LogSink methods they override.
                            var moduleNameParameterType = traceParameters[1].ParameterType;

                            // The dynamic assembly takes this class's full name and this
                            // assembly's public key.
                            var assemblyName = new AssemblyName(typeof(LogInstanceProvider).FullName);
                            assemblyName.SetPublicKey(Assembly.GetExecutingAssembly().GetName().GetPublicKey());

                            var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.RunAndSave);
                            var mb = ab.DefineDynamicModule(assemblyName.Name + ".dll");
                            // CdfLogSink2 is a sealed subclass of LogSink that holds one
                            // LogInstanceCdfProvider, and its emitted methods forward to that
                            // provider.
                            var tb = mb.DefineType("CdfLogSink2", TypeAttributes.Sealed, logSinkType);

                            var providerField = tb.DefineField("provider", typeof(LogInstanceCdfProvider), FieldAttributes.Private);

                            // The constructor body runs provider =
                            // LogInstanceCdfProvider.Create(cdfModuleName, cdfModuleGuid), so each
                            // new sink builds its own provider.
                            var ctorb = tb.DefineConstructor(
                                MethodAttributes.Public, CallingConventions.Standard, new Type[] { typeof(string), typeof(string) });
                            createLogInstanceIL = ctorb.GetILGenerator();
                            createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_1);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_2);
                            createLogInstanceIL.Emit(OpCodes.Call, typeof(LogInstanceCdfProvider).GetMethod("Create", new Type[] { typeof(string), typeof(string) }));
                            createLogInstanceIL.Emit(OpCodes.Stfld, providerField);
                            createLogInstanceIL.Emit(OpCodes.Ret);

                            // The Enabled override returns provider.ShouldWrite(arg2, arg3). It
                            // passes the second and third parameters and ignores the
                            // LogSourceModule argument.
                            var mb2 = tb.DefineMethod("Enabled", MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.FamANDAssem, typeof(bool), new Type[] { logSourceModuleType, moduleNameParameterType, typeof(int) });
                            createLogInstanceIL = mb2.GetILGenerator();
                            createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                            createLogInstanceIL.Emit(OpCodes.Ldfld, providerField);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_2);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_3);
                            createLogInstanceIL.Emit(OpCodes.Callvirt, typeof(CdfProvider).GetMethod("ShouldWrite", new Type[] { typeof(int), typeof(int) }));
                            createLogInstanceIL.Emit(OpCodes.Ret);
                            tb.DefineMethodOverride(mb2, logSinkType.GetMethod("Enabled", new Type[] { logSourceModuleType, moduleNameParameterType, typeof(int) }));

                            // The Trace override passes its second, third and fourth parameters to
                            // provider.Write(int, int, string), again ignoring the LogSourceModule
                            // argument.
                            mb2 = tb.DefineMethod("Trace", MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.FamANDAssem, typeof(void), new Type[] { logSourceModuleType, moduleNameParameterType, typeof(int), typeof(string) });
                            createLogInstanceIL = mb2.GetILGenerator();
                            createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                            createLogInstanceIL.Emit(OpCodes.Ldfld, providerField);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_2);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_3);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_S, 4);
                            createLogInstanceIL.Emit(OpCodes.Callvirt, typeof(CdfProvider).GetMethod("Write", new Type[] { typeof(int), typeof(int), typeof(string) }));
                            createLogInstanceIL.Emit(OpCodes.Ret);
                            tb.DefineMethodOverride(mb2, logSinkType.GetMethod("Trace", new Type[] { logSourceModuleType, moduleNameParameterType, typeof(int), typeof(string) }));

                            // CreateType must finish before the replacement method below can
                            // reference the new type's constructor.
                            var returnType = tb.CreateType();

                            // The emitted method walks traceSinks from the last index down to 0
                            // and swaps the first CdfLogSink it meets for a new CdfLogSink2,
                            // returning true, or returns false if there is none. With sinks [A,
                            // Cdf, B, Cdf], index 3 is replaced and index 1 is left alone. An
                            // empty array starts at i = -1 and returns false at once.
                            createLogInstance = new DynamicMethod(
                                "LogInstance.TryReplaceCdfLogSink",
                                typeof(bool),
                                new Type[] { typeof(object), typeof(string), typeof(string) },
                                logInstanceType,
                                true);
                            createLogInstanceIL = createLogInstance.GetILGenerator();

                            // for (int i = traceSinks.Length -1; i >=0 ; i--)
                            var iLoc = createLogInstanceIL.DeclareLocal(typeof(int));
                            var loopBody = createLogInstanceIL.DefineLabel();
                            var loopReplace = createLogInstanceIL.DefineLabel();
                            var loopBottom = createLogInstanceIL.DefineLabel();

                            createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                            createLogInstanceIL.Emit(OpCodes.Ldfld, traceSinks);
                            createLogInstanceIL.Emit(OpCodes.Ldlen);
                            createLogInstanceIL.Emit(OpCodes.Conv_I4);
                            createLogInstanceIL.Emit(OpCodes.Ldc_I4_1);
                            createLogInstanceIL.Emit(OpCodes.Sub);
                            createLogInstanceIL.Emit(OpCodes.Stloc_0);
                            // Control jumps to the condition first, so the body never runs when
                            // the array is empty.
                            createLogInstanceIL.Emit(OpCodes.Br_S, loopBottom);

                            // traceSinks[i] is LogInstance.CdfLogSink
                            createLogInstanceIL.MarkLabel(loopBody);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                            createLogInstanceIL.Emit(OpCodes.Ldfld, traceSinks);
                            createLogInstanceIL.Emit(OpCodes.Ldloc_0);
                            createLogInstanceIL.Emit(OpCodes.Ldelem_Ref);
                            createLogInstanceIL.Emit(OpCodes.Isinst, cdfLogSinkType);
                            createLogInstanceIL.Emit(OpCodes.Brfalse_S, loopReplace);

                            // traceSinks[i] = new CdfLogSink2(cdfModuleName, cdfModuleGuid);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_0);
                            createLogInstanceIL.Emit(OpCodes.Ldfld, traceSinks);
                            createLogInstanceIL.Emit(OpCodes.Ldloc_0);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_1);
                            createLogInstanceIL.Emit(OpCodes.Ldarg_2);
                            createLogInstanceIL.Emit(OpCodes.Newobj, returnType.GetConstructor(new Type[] { typeof(string), typeof(string) }));
                            createLogInstanceIL.Emit(OpCodes.Stelem_Ref);
                            // At most one sink is replaced per call, because the method returns
                            // true right after the store.
                            createLogInstanceIL.Emit(OpCodes.Ldc_I4_1);
                            createLogInstanceIL.Emit(OpCodes.Ret);

                            // loop bottom
                            createLogInstanceIL.MarkLabel(loopReplace);
                            createLogInstanceIL.Emit(OpCodes.Ldloc_0);
                            createLogInstanceIL.Emit(OpCodes.Ldc_I4_1);
                            createLogInstanceIL.Emit(OpCodes.Sub);
                            createLogInstanceIL.Emit(OpCodes.Stloc_0);
                            createLogInstanceIL.MarkLabel(loopBottom);
                            createLogInstanceIL.Emit(OpCodes.Ldloc_0);
                            createLogInstanceIL.Emit(OpCodes.Ldc_I4_0);
                            createLogInstanceIL.Emit(OpCodes.Bge_S, loopBody);

                            createLogInstanceIL.Emit(OpCodes.Ldc_I4_0);
                            createLogInstanceIL.Emit(OpCodes.Ret);

                            s_tryReplaceCdfLog = (TryReplaceCdfLogSink)createLogInstance.CreateDelegate(typeof(TryReplaceCdfLogSink));
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceModules.System.TraceError(ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes the steps above resets all four delegates, so a
                // half-built set, such as a working s_create with a no-op s_write, is not left
                // behind.
                s_create = NullCreate;
                s_write = NoOpWrite;

                s_isCdfOnly = FalseIsCdfOnly;
                s_tryReplaceCdfLog = FalseTryReplaceCdfLogSink;
                TraceModules.System.TraceError(ex.ToString());
            }
        }

        public static LogInstanceProvider Create(string name)
        {
            // When no GUID is given, one is derived from the name, and the call then goes through
            // the two-argument overload, including its lookup of an existing instance.
            return Create(name, Rfc4122.GenerateGuidFromName(name).ToString());
        }

        public static LogInstanceProvider Create(string name, string moduleGuid)
        {
            CtxTraceListener listener;
            // A listener already registered under this name is returned instead of a new one. The
            // cast throws InvalidCastException if that listener is not a LogInstanceProvider.
            if (LookupInstance(name, out listener))
            {
                return (LogInstanceProvider)listener;
            }

            var provider = new LogInstanceProvider(name);
            // The getter answers only the ModuleGuidAttribute key, ignoring case, with moduleGuid.
            // The value InitializeProvider returns is not used, so this new provider is returned
            // even when a LogInstanceCdfProvider was built.
            provider.InitializeProvider(
                (SettingGetterContext obj, string key) =>
                {
                    return ModuleGuidAttribute.Equals(key, StringComparison.OrdinalIgnoreCase) ? moduleGuid : null;
                },
                false);

            return provider;
        }

        protected internal override CtxTraceListener InitializeProvider(SettingGetter settingGetter, bool isListener)
        {
            if (settingGetter == null)
            {
                throw new ArgumentNullException("settingGetter");
            }

            // The base call runs first, because the LogInstance below is built from m_moduleName
            // and m_moduleGuid.
            base.InitializeProvider(settingGetter, isListener);

            // When the LogInstance type was not loaded, s_create returns null and both checks
            // below return false. This instance is then returned with a null log instance, and its
            // writes do nothing.
            m_logInstance = s_create(m_moduleName, m_moduleGuid);

            // A LogInstance whose only sink is a CdfLogSink is bypassed, and a
            // LogInstanceCdfProvider for the same name is returned in place of this object.
            if (s_isCdfOnly(m_logInstance))
            {
                return new LogInstanceCdfProvider(m_moduleName);
            }

            // Otherwise the last CdfLogSink, if any, is swapped for one that writes through
            // LogInstanceCdfProvider. The result is ignored and this instance is returned either
            // way.
            s_tryReplaceCdfLog(m_logInstance, m_moduleName, m_moduleGuid);
            return this;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
            // Message overloads pass NoArgs, while format overloads hand format and args to
            // LogInstance.Trace as they are, unlike LogInstanceCdfProvider, which formats first.
            // Flags and levels match that class's values.
            s_write(m_logInstance, 1024, LogInstanceSeverities.Verbose, message, NoArgs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
            s_write(m_logInstance, 1024, LogInstanceSeverities.Verbose, format, args);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
            s_write(m_logInstance, 2, LogInstanceSeverities.Information, message, NoArgs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {
            s_write(m_logInstance, 2, LogInstanceSeverities.Information, format, args);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
            s_write(m_logInstance, 64, LogInstanceSeverities.Warning, message, NoArgs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
            s_write(m_logInstance, 64, LogInstanceSeverities.Warning, format, args);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
            s_write(m_logInstance, 1, LogInstanceSeverities.Error, message, NoArgs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
            s_write(m_logInstance, 1, LogInstanceSeverities.Error, format, args);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([System.Runtime.CompilerServices.CallerMemberName] string message = "")
        {
            s_write(m_logInstance, 8, LogInstanceSeverities.EntryExit, message, NoArgs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
            s_write(m_logInstance, 8, LogInstanceSeverities.EntryExit, format, args);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
            s_write(m_logInstance, 16, LogInstanceSeverities.Performance, message, NoArgs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
            s_write(m_logInstance, 16, LogInstanceSeverities.Performance, format, args);
        }

        public override void ListenerWrite(System.Diagnostics.TraceEventCache eventCache, string source, TraceCategory traceCategory, string message)
        {
            // InitializeListenerIfNeeded runs on every call, before m_logInstance is read.
            InitializeListenerIfNeeded();

            // The trace category's Index selects both the flag and the level from the CdfMappings
            // tables, at the same position in each.
            s_write(m_logInstance,
                CdfMappings.Flags[traceCategory.Index],
                CdfMappings.Levels[traceCategory.Index],
                message,
                NoArgs);
        }

        public static bool IsAvailable
        {
            get
            {
                // Delegate inequality compares target and method, so this is true only when the
                // emitted creator replaced NullCreate and was not reset by the catch.
                return s_create != new CreateDelegate(NullCreate);
            }
        }
    }
}
