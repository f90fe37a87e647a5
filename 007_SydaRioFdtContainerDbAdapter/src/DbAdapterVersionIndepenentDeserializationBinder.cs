using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;

namespace SydaRio.FdtContainer.DbAdapter
{
	internal sealed class DbAdapterVersionIndepenentDeserializationBinder : SerializationBinder
	{
		/// <summary>
		/// These assemblies and their simple names are captured once, so BindToTypeUnsafe can pick
		/// an assembly by name prefix and look the type up in it directly.
		/// </summary>
		private static readonly Assembly CurrentAssemby = Assembly.GetExecutingAssembly();
		private static readonly string CurrentAssembyName = CurrentAssemby.GetName().Name;
		private static readonly Assembly RuntimeAssemby = typeof(RuntimeFactory).Assembly;
		private static readonly string RuntimeAssembyName = RuntimeAssemby.GetName().Name;
		// WARN: this may become lanugage-dependent
		private const string _pattern = @"SydaRio.FdtContainer.DbAdapter.DtmBitmapItem, SydaRio\.FdtContainer\.DbAdapter, Version=([1-9])\.([0-9]){1,2}\.([0-9]){1,6}\.([0-9]){1,7}, Culture=neutral, PublicKeyToken=ffa0f8a804da1931";
		private const string _replacement = @"SydaRio.FdtContainer.DbAdapter.DtmBitmapItem, SydaRio.FdtContainer.DbAdapter, Version=0.0.0.0, Culture=neutral, PublicKeyToken=ffa0f8a804da1931";
		private static readonly Type BitmapListType = typeof(List<DtmBitmapItem>);
        /// <summary>
        /// Static initializers run in textual order, so BitmapListType must stay above this line;
        /// otherwise GetBitmapListName would dereference null while the type initializes.
        /// </summary>
        private static readonly string BitmapListName = GetBitmapListName();
        private static readonly Regex _regexp = new Regex(_pattern, RegexOptions.Compiled);

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Create local array copy to avoid possible multi-thread issues with static array.
            Type[] knownTypes = new[]
                                    {
                                        typeof(int),
                                        typeof(bool),
                                        typeof(String),
                                        typeof(System.Collections.Generic.List<>),
                                        typeof(System.Collections.Generic.Dictionary<String,String>),
										typeof(System.Collections.Generic.KeyValuePair<String,String>),
                                        typeof(System.Guid),
                                        typeof(string),
                                        typeof(System.Collections.Generic.List<DtmBitmapItem>),
                                        typeof(DtmBitmapItem),
                                        typeof(FdtImageId) 
                                    };

            // The match is computed once on the incoming name. When it succeeds, both the incoming
            // name and each candidate's FullName are rewritten before the comparison, so a
            // List<DtmBitmapItem>, whose FullName embeds the item's assembly-qualified name, still
            // matches across versions.
            var match = _regexp.Match(typeName);
            foreach (Type item in knownTypes)
            {
                var itemTypeName = item.FullName;
                // Downgrade DbAdapter assembly name if it's older version.
                if ((match != null) && match.Success)
                {
                    typeName = _regexp.Replace(typeName, _replacement, 1);
                    itemTypeName = _regexp.Replace(itemTypeName, _replacement, 1);
                }

                // assemblyName is never rewritten, so it must equal the loaded assembly's full
                // name exactly. For List<DtmBitmapItem> that is the assembly of List itself, not
                // the DbAdapter assembly. The comparison is case-sensitive.
                if (String.Compare(item.Assembly.GetName().FullName, assemblyName, false, CultureInfo.InvariantCulture) == 0 &&
                    (String.Compare(itemTypeName, typeName, false, CultureInfo.InvariantCulture) == 0))
                {
                    // The rewritten typeName is passed on, not the original one.
                    return BindToTypeUnsafe(assemblyName, typeName);
                }
            }

            // Reached for any name that is not in knownTypes, including an empty one.
            throw new SerializationException("Attempt to deserialize an unexpected type.");
        }

        private static string GetBitmapListName()
        {
            // Example: the FullName of List<DtmBitmapItem> starts with
            // "System.Collections.Generic.List`1[[SydaRio.FdtContainer.DbAdapter.DtmBitmapItem,
            // ...". Cutting at the first comma keeps that prefix, which is version-free.
            string fullName = BitmapListType.FullName;
            int indexOfColon = fullName.IndexOf(',');
            if (indexOfColon != -1)
            {
                fullName = fullName.Substring(0, indexOfColon);
            }

            return fullName;
        }


        /// <summary>
        /// After the null checks, the branches are tried in order: the assembly-name prefix for the
        /// two cached assemblies first, then the type-name prefix for the bitmap list.
        /// </summary>
        private Type BindToTypeUnsafe(string assemblyName, string typeName)
        {
            if(assemblyName == null)
            {
                throw new ArgumentNullException("assemblyName");
            }
            if(typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            if(assemblyName.StartsWith(CurrentAssembyName, StringComparison.OrdinalIgnoreCase))
            {
                // Use cache instead of reflection
                return CurrentAssemby.GetType(typeName);
                }
            else if(assemblyName.StartsWith(RuntimeAssembyName, StringComparison.OrdinalIgnoreCase))
			{
                // Use cache instead of reflection
                return RuntimeAssemby.GetType(typeName);
                }
            else if (typeName.StartsWith(BitmapListName, StringComparison.OrdinalIgnoreCase))
            {
                // these two assemblies are deserialization to  general List<DtmBitmapItem>
                return BitmapListType;
            }
            else
            {
                // Assembly has been upgraded.
                // Dynamically and unprecally load Type from new assembly.
                Type type = Type.GetType(
                    String.Format(CultureInfo.InvariantCulture, "{0}, {1}", typeName, assemblyName));
                // Type.GetType(string) returns null instead of throwing when the type cannot be
                // found, so null can reach the serializer.
                return type;
            }
        }
    }
}
