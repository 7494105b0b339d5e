/*
 * Reads the type name a COM object reports about itself through its IDispatch type information,
 * and returns an empty string if the object is null, is not a COM object, lacks IDispatch, or any
 * COM call fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ComUtils
{
    public class ComHelper
    {
        public static string GetTypeName(object comObj)
        {
            if (comObj == null) return string.Empty;

            if (!Marshal.IsComObject(comObj)) return string.Empty;

            IDispatch disp = comObj as IDispatch;
            if (disp == null) return string.Empty;
            ITypeInfo pTypeInfo = null;
            try
            {
                try
                {
                    // For IDispatch, type info index 0 is the only valid index, and the second 0
                    // is the locale ID.
                    disp.GetTypeInfo(0, 0, out pTypeInfo);
                }
                catch (Exception)
                {
                    return string.Empty;
                }

                string bstrName = "";
                string strDocString;
                string strHelpFile;
                int dwHelpContext;
                try
                {
                    // Member ID -1 asks for documentation of the type itself rather than of one of
                    // its members, and only the name is kept.
                    pTypeInfo.GetDocumentation(-1, out bstrName,
                        out strDocString,
                        out dwHelpContext,
                        out strHelpFile);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
                return bstrName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                // This runs after every return above, so the type info reference is released on
                // failure paths as well.
                if (pTypeInfo != null)
                    Marshal.ReleaseComObject(pTypeInfo);
            }
        }
    }

}
