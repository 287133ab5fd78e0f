using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web.UI.WebControls;
using CMSImport.Extensions.Providers;
using CMSImport.Extensions.Providers.DataProviders;
using CMSImport.Extensions.Resolvers;
using CMSImport.Extensions.State;
using CMSImport.Extensions.TypeExtensions;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Content;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.Nodes;
using CMSImport.UmbracoDataProvider.Export.ExportEntities.UmbracoDictionary;
using CMSImport.UmbracoDataProvider.Export.Helpers;
using CMSImportCore;
using CMSImportLibrary.Config;
using CMSImportLibrary.Helpers;
using CMSImportLibrary.TypeExtensions;
using HtmlAgilityPack;
using umbraco.uicontrols;
using System.Text.RegularExpressions;

internal static partial class StringPool
{
    /// <summary>
    /// Read position within the encoded data.
    /// </summary>
    private static int offset;
    private static int checksum;
    private static ByteReader reader;
    private static IntStringMap cache;
    private static int entryCount;
    private static short formatVersion;
    private static byte[] keyBytes;
    private static CallerKind callerKind;
    private static byte[] encodedData;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringPool()
    {
        // The constructor inspects the frame that triggered type initialization and records in
        // callerKind which of four cases applies. Each branch also folds its own value into
        // checksum, so the branch taken affects checksum.
        int seed = -1791428759;
        int mask = 1404394755 ^ seed;
        StringPool.cache = new IntStringMap(1539744339 - seed - mask);
        int skipFrames = 1;
        // skipFrames is 1 when the trace is captured and is then decremented to 0, so frame 0 of
        // that trace is inspected. The later branches also mix skipFrames into check, which makes
        // them depend on it staying 0.
        StackTrace stackTrace = new StackTrace(skipFrames, false);
        skipFrames--;
        StackFrame frame = stackTrace.GetFrame(skipFrames);
        int check = -~~-~-~-~(seed + -1001915314 ^ mask) ^ ~-~-(-~~-~(1225540588 - seed - mask));
        MethodBase method = (frame == null) ? null : frame.GetMethod();
        if (frame != null)
        {
            check ^= -~-~~-~-(-~~(seed + -1768770815 ^ mask));
        }
        Type declaringType = (method == null) ? null : method.DeclaringType;
        // The branches are ordered so that a null declaring type is tested before its Assembly is
        // read.
        if (declaringType == typeof(RuntimeMethodHandle))
        {
            StringPool.callerKind = CallerKind.RuntimeHandle | StringPool.callerKind;
            check ^= (-1404391468 ^ seed) + mask + skipFrames;
        }
        else if (declaringType == null)
        {
            StringPool.callerKind |= CallerKind.Unknown;
            check ^= ~-(-~-~~-(-~~(-1539715657 + seed ^ mask)));
        }
        else if (declaringType.Assembly != typeof(StringPool).Assembly)
        {
            check ^= -2031020868 - seed - mask;
            StringPool.callerKind |= CallerKind.ForeignAssembly;
        }
        else
        {
            StringPool.callerKind = CallerKind.SameAssembly | StringPool.callerKind;
            check ^= ~-(-~~-~-~(-1404371174 ^ seed ^ mask)) - skipFrames;
        }
        StringPool.checksum += check;
    }

    /// <summary>
    /// Minimal little-endian reader over a stream. It reuses one 4-byte buffer, so at most four
    /// bytes can be read at a time.
    /// </summary>
    private sealed class ByteReader
    {
        private Stream stream;
        private byte[] buffer;

        public ByteReader(Stream baseStream)
        {
            this.stream = baseStream;
            this.buffer = new byte[4];
        }

        public Stream BaseStream()
        {
            return this.stream;
        }

        public short ReadInt16()
        {
            this.Fill(2);
            // Low byte first. For example, bytes 0x34 0x12 give 0x1234.
            return (short)(this.buffer[0] | this.buffer[1] << 8);
        }

        public int ReadInt32()
        {
            this.Fill(4);
            return (int)this.buffer[0] | (int)this.buffer[1] << 8 | (int)this.buffer[2] << 16 | (int)this.buffer[3] << 24;
        }

        private void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Reads exactly n bytes into the shared buffer, looping because Stream.Read may return
        /// fewer bytes than requested. It throws EndOfStreamException if the stream ends first. n
        /// must not exceed 4.
        /// </summary>
        private void Fill(int n)
        {
            int total = 0;
            int read = 0;
            // A single byte uses ReadByte, whose end-of-stream signal is -1 rather than 0.
            if (n == 1)
            {
                read = this.stream.ReadByte();
                if (read == -1)
                {
                    this.ThrowEndOfStream();
                }
                this.buffer[0] = (byte)read;
                return;
            }
            do
            {
                read = this.stream.Read(this.buffer, total, n - total);
                if (read == 0)
                {
                    this.ThrowEndOfStream();
                }
                total += read;
            }
            while (total < n);
        }

        /// <summary>
        /// The stream field is cleared before it is closed, and the buffer is dropped, so any read
        /// after Close fails.
        /// </summary>
        public void Close()
        {
            Stream current = this.stream;
            this.stream = null;
            if (current != null)
            {
                current.Close();
            }
            this.buffer = null;
        }

        /// <summary>
        /// Unlike Fill, this does not throw at the end of the stream. It returns a shorter array
        /// holding only the bytes actually read, and an empty array if none were read. A negative
        /// length throws.
        /// </summary>
        public byte[] ReadBytes(int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            byte[] array = new byte[length];
            int total = 0;
            do
            {
                // length shrinks as bytes arrive, so each call asks only for what is still
                // missing, starting at offset total.
                int read = this.stream.Read(array, total, length);
                if (read == 0)
                {
                    break;
                }
                total += read;
                length -= read;
            }
            while (length > 0);
            if (total != array.Length)
            {
                byte[] trimmed = new byte[total];
                Buffer.BlockCopy(array, 0, trimmed, 0, total);
                array = trimmed;
            }
            return array;
        }
    }

    /// <summary>
    /// Open-addressing hash table from int keys to strings that uses linear probing. The table size
    /// is always a power of two, so "key &amp; size - 1" selects the home slot. A null Value marks
    /// an empty slot, so null cannot be stored as a value.
    /// </summary>
    internal sealed class IntStringMap
    {
        private Entry[] entries;

        private int count;

        public IntStringMap()
        {
            this.entries = new Entry[16];
        }

        /// <summary>
        /// The requested capacity is doubled and then rounded up to a power of two of at least 16,
        /// which keeps the load at or below one half. For example, capacity 20 becomes 40, giving
        /// 64 slots. If shifting overflows and size goes negative, the table falls back to 16
        /// slots.
        /// </summary>
        public IntStringMap(int capacity)
        {
            int size = 16;
            capacity <<= 1;
            while (size < capacity && size > 0)
            {
                size <<= 1;
            }
            if (size < 0)
            {
                size = 16;
            }
            this.entries = new Entry[size];
        }

        public int Count()
        {
            return this.count;
        }

        /// <summary>
        /// Doubles the table and reinserts every occupied slot, because home slots depend on the
        /// table size. If doubling would overflow, the table is left unchanged and keeps filling.
        /// </summary>
        private void Resize()
        {
            Entry[] oldEntries = this.entries;
            int oldSize = oldEntries.Length;
            int newSize = oldSize * 2;
            if (newSize <= 0)
            {
                return;
            }
            Entry[] newEntries = new Entry[newSize];
            int newCount = 0;
            for (int i = 0; i < oldSize; i++)
            {
                string value = oldEntries[i].Value;
                if (value != null)
                {
                    int key = oldEntries[i].Key;
                    // Keys with equal low bits collide. Probing continues to the next slot and
                    // wraps at the end. Because the table is at most half full, an empty slot is
                    // always reached.
                    int j = key & newSize - 1;
                    while (true)
                    {
                        if (newEntries[j].Value == null)
                        {
                            newEntries[j].Value = value;
                            newEntries[j].Key = key;
                            newCount++;
                            break;
                        }
                        j++;
                        if (j >= newSize)
                        {
                            j = 0;
                        }
                    }
                }
            }
            this.entries = newEntries;
            this.count = newCount;
        }

        /// <summary>
        /// Returns null when the key is absent. The probe stops at the first empty slot, which is
        /// valid only because no entry is ever removed.
        /// </summary>
        public string Get(int key)
        {
            Entry[] array = this.entries;
            int size = array.Length;
            int index = key & size - 1;
            string result = null;
            while (true)
            {
                // A zero Key in an empty slot also matches key 0, but that slot's Value is null,
                // so the result is still null.
                if (array[index].Key == key)
                {
                    result = array[index].Value;
                    break;
                }
                if (array[index].Value == null)
                {
                    break;
                }
                index++;
                if (index >= size)
                {
                    index = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Overwrites the value when the key is already present. Otherwise the value goes into the
        /// first empty slot on the probe path. The count rises only for new keys, and the table
        /// grows once the count passes half the size.
        /// </summary>
        public void Set(int key, string value)
        {
            Entry[] array = this.entries;
            int size = array.Length;
            int limit = size >> 1;
            int index = key & size - 1;
            while (true)
            {
                int existingKey = array[index].Key;
                bool isEmpty = array[index].Value == null;
                if (existingKey == key || isEmpty)
                {
                    array[index].Value = value;
                    if (isEmpty)
                    {
                        array[index].Key = key;
                        this.count++;
                        if (this.count > limit)
                        {
                            this.Resize();
                        }
                    }
                    return;
                }
                index++;
                if (index >= size)
                {
                    index = 0;
                }
            }
        }

        internal struct Entry
        {
            public int Key;

            public string Value;
        }
    }
}
internal sealed partial class DebugLocation
{
    private string methodName;
    private int lineNumber;
    private string fileName;
    private string sourcePath;
    private bool hasLineInfo;
    public DebugLocation(int fileNo, string methodName)
    {
        this.InitMethodBitmap(methodName);
        this.InitFileNameAndLineNumber(fileNo, methodName);
    }
}
internal static partial class IntegrityGuard
{
    private static EncryptedLong protectedValue = new EncryptedLong();

    /// <summary>
    /// Holds a long in two ints, enciphered by 32 rounds of a Feistel-style block mix under a fixed
    /// 4-int key. Get runs the same rounds in reverse order, so Get returns exactly what Set
    /// stored.
    /// </summary>
    private sealed class EncryptedLong
    {
        private int low;
        private int high;

        internal EncryptedLong()
        {
            this.Set(0L);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal long Get()
        {
            // A caller from another assembly, or a failed IsIntact check, receives a fixed
            // fallback value instead of the stored one.
            if (Assembly.GetCallingAssembly() != typeof(EncryptedLong).Assembly)
            {
                return 2918384L;
            }
            if (!IntegrityGuard.IsIntact())
            {
                return 2918384L;
            }
            int[] key = new int[4];
            key[3] = 0x44444444;
            key[1] = 0x22222222;
            key[2] = 0x33333333;
            key[0] = 0x11111111;
            int first = this.low;
            int second = this.high;
            int delta = -1640531527;
            // sum starts at 32 × delta wrapped to 32 bits: -1640531527 × 32 = -52497008864, which
            // wraps to -957401312. Each round subtracts delta, so sum reaches 0 after the 32nd
            // round, mirroring Set.
            int sum = -957401312;
            for (int i = 0; i != 32; i++)
            {
                second -= ((first << 4 ^ first >> 5) + first ^ sum + key[sum >> 11 & 3]);
                sum -= delta;
                first -= ((second << 4 ^ second >> 5) + second ^ sum + key[sum & 3]);
            }
            // The key array is zeroed before returning.
            for (int j = 0; j != 4; j++)
            {
                key[j] = 0;
            }
            return (long)((ulong)second << 32 | (ulong)((uint)first));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Set(long val)
        {
            // Set silently does nothing for callers from another assembly or when IsIntact fails.
            // In that case the previous ciphertext is kept, or the zero fields if nothing was
            // stored yet.
            if (Assembly.GetCallingAssembly() != typeof(EncryptedLong).Assembly)
            {
                return;
            }
            if (!IntegrityGuard.IsIntact())
            {
                return;
            }
            int[] key = new int[4];
            key[1] = 0x22222222;
            key[0] = 0x11111111;
            key[2] = 0x33333333;
            key[3] = 0x44444444;
            int delta = -1640531527;
            // The long is split into low and high 32-bit halves. Get rebuilds them as high << 32 |
            // unsigned low.
            int first = (int)val;
            int second = (int)(val >> 32);
            int sum = 0;
            for (int i = 0; i != 32; i++)
            {
                first += ((second << 4 ^ second >> 5) + second ^ sum + key[sum & 3]);
                sum += delta;
                second += ((first << 4 ^ first >> 5) + first ^ sum + key[sum >> 11 & 3]);
            }
            for (int j = 0; j != 4; j++)
            {
                key[j] = 0;
            }
            this.low = first;
            this.high = second;
        }
    }

    private sealed class FirstCheck
    {

        public FirstCheck()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return Mix.MixB(Mix.MixB(FourthCheck.Compute(), Mix.MixA(IntegrityGuard.TypeToken(typeof(FirstCheck)), SecondCheck.Compute())), IntegrityGuard.TypeToken(typeof(FifthCheck)));
        }
    }

    private sealed class SecondCheck
    {

        public SecondCheck()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return Mix.MixA(IntegrityGuard.TypeToken(typeof(FourthCheck)), IntegrityGuard.TypeToken(typeof(ThirdCheck)) ^ Mix.MixB(IntegrityGuard.TypeToken(typeof(SecondCheck)), Mix.MixC(IntegrityGuard.TypeToken(typeof(FifthCheck)), ThirdCheck.Compute())));
        }
    }

    /// <summary>
    /// Mixing functions for 32-bit values. Arithmetic wraps on overflow.
    /// </summary>
    private static class Mix
    {
        internal static int MixA(int first, int second)
        {
            return first ^ (second - 1770363908);
        }

        internal static int MixB(int first, int second)
        {
            return (first - 1020087449) ^ (second - 1467587645);
        }

        internal static int MixC(int first, int second)
        {
            return first ^ ((second - 598076845) ^ (first - second));
        }
    }

    private sealed class ThirdCheck
    {

        public ThirdCheck()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return Mix.MixC(IntegrityGuard.TypeToken(typeof(ThirdCheck)), Mix.MixA(IntegrityGuard.TypeToken(typeof(SixthCheck)), Mix.MixB(IntegrityGuard.TypeToken(typeof(SecondCheck)), Mix.MixC(IntegrityGuard.TypeToken(typeof(FourthCheck)), Mix.MixA(IntegrityGuard.TypeToken(typeof(FirstCheck)), IntegrityGuard.TypeToken(typeof(FifthCheck)))))));
        }
    }

    private sealed class FourthCheck
    {

        public FourthCheck()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return Mix.MixC(Mix.MixA(SecondCheck.Compute() ^ 527758446, IntegrityGuard.TypeToken(typeof(ThirdCheck))), Mix.MixB(IntegrityGuard.TypeToken(typeof(SixthCheck)) ^ IntegrityGuard.TypeToken(typeof(FifthCheck)), 448330314));
        }
    }

    private sealed class FifthCheck
    {

        public FifthCheck()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return Mix.MixA(IntegrityGuard.TypeToken(typeof(FifthCheck)), Mix.MixC(Mix.MixB(IntegrityGuard.TypeToken(typeof(FirstCheck)), IntegrityGuard.TypeToken(typeof(SixthCheck))), Mix.MixC(IntegrityGuard.TypeToken(typeof(FourthCheck)) ^ 145803003, FirstCheck.Compute())));
        }
    }

    private sealed class SixthCheck
    {

        public SixthCheck()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return Mix.MixC(Mix.MixB(IntegrityGuard.TypeToken(typeof(SecondCheck)), Mix.MixC(IntegrityGuard.TypeToken(typeof(SixthCheck)), IntegrityGuard.TypeToken(typeof(FirstCheck)))), FifthCheck.Compute());
        }
    }
}
namespace CMSImport.UmbracoDataProvider.Content {
    /// <summary>
    /// Umbraco data provider used by the import wizard to import content form an Umbraco install into an other Umbraco install.
    /// </summary>
    [Serializable]
    [DataProvider(Alias = "Umbraco content", ExcludeForImportProviders = "Member")]
    public class UmbracoContentDataProvider : DataProvider, ILinkResolver, IMediaResolver
    {

        /// <summary>
        /// Constructor where the data provider is initiated.
        /// </summary>
        public UmbracoContentDataProvider()
        {
        }

        /// <summary>
        /// This is the method that the CMSImport data provider runs to get the data from the source. 
        /// The method requires that the result is inserted into an IDataReader.
        /// </summary>
        /// <returns>
        /// Returns all retrieved data inside the IDatareader
        /// </returns>
        public override IDataReader GetData()
        {
            // StartNode and ImportStartNodeAlso choose which part of the source tree is read.
            var export = new ContentEntity(DataSource, ContentTypeAlias, StartNode, ImportStartNodeAlso);
            return export.GetAllContent().CreateDataReader();
        }

        /// <summary>
        /// This method returns a list of properties that is displayed after the import was completed successfully.
        /// This makes it possible to confirm the options that was chosen in the import process. 
        /// </summary>
        /// <returns>List of options</returns>
        public override List<ProviderConfirmOption> GetConfirmOptions()
        {
            // The connection string is shown with its password hidden. Start-node options are
            // listed only when StartNode is positive, because 0 means no start node was chosen.
            var returnList = new List<ProviderConfirmOption> { new 
              ProviderConfirmOption(StringPool.Get(1192530938).GetText(), SqlServerHelper.HidePasswordFromConnectionString
              (this.DataSource)), 
              new ProviderConfirmOption(StringPool.
              Get(1192530914).GetText(), this.
              ContentTypeAlias) }; if (this.
              StartNode > 0) { returnList.
              Add(new ProviderConfirmOption(StringPool.Get(1192530871).GetText(), this.
              StartNode.ToString())); returnList.Add(new ProviderConfirmOption
              (StringPool.Get(1192530826).GetText(), this.
              ImportStartNodeAlso.ToString()));
            }

            return returnList;
        }



        /// <summary>
        ///     Gets or sets the content type alias the provider should fetch content from.
        /// </summary>
        /// <value>
        ///     The name of the node type.
        /// </value>
        public string ContentTypeAlias { get; set; }

        /// <summary>
        ///     Gets or sets the start node, all content below this node will be imported.
        /// </summary>
        /// <value>
        ///     The start node.
        /// </value>
        public int StartNode { get; set; }

        /// <summary>
        ///     Gets or sets whether the start node itself is imported as well.
        /// </summary>
        /// <value>
        ///     <c>true</c> if [import start node also]; otherwise, <c>false</c>.
        /// </value>
        public bool ImportStartNodeAlso { get; set; }

        /// <summary>
        ///     Resolves the links for a Umbraco content node. This method takes a html string as input and returns the same
        ///     string with links updated.
        /// </summary>
        /// <param name="value">The value that may contain links.</param>
        /// <param name="propertyEditorAlias">The current propertyeditor alias.</param>
        /// <param name="state">Import state object that holds value of the current import process.</param>
        /// <returns>
        ///     ResolverResult object.
        /// </returns>
        public ResolverResult ResolveLinks(object value, string propertyEditorAlias, ImportState state)
        {
            // status stays None unless at least one link is remapped. Only then is the HTML
            // re-serialized, so values without links, or with editor aliases that do not match,
            // are returned unchanged.
            ResolverStatus status = ResolverStatus.None;
            if (propertyEditorAlias.Equals(StringPool.Get(1192530780),
                                           StringComparison.InvariantCultureIgnoreCase) || (propertyEditorAlias.Equals(StringPool.Get(1192530739), StringComparison.InvariantCultureIgnoreCase)))
            {
                var document = new HtmlDocument();
                // Links are found by parsing the HTML, and matching nodes are edited in place on
                // the parsed document.
                document.LoadHtml(value.AsString());
                HtmlNodeCollection nodeCollection = document.DocumentNode.SelectNodes(StringPool.Get(1192530715));
                if (nodeCollection != null)
                {
                    foreach (HtmlNode node in nodeCollection)
                    {
                        string linkValue = node.GetAttributeValue(StringPool.Get(1192530696), string.Empty);
                        int oldNodeId = this.GetNodeIdFromLocalLink(linkValue);
                        // 0 means the link did not match the local-link pattern, so the link is
                        // left untouched.
                        if (oldNodeId != 0)
                        {
                            int newNodeId =
                                DataHelper.FindRelatedIdFromRelation(state.FormatRelationValueWithoutParentIdentifier(StringPool.Get(1192530687), oldNodeId),
                                                                     state.ImportProvider.Alias);
                            // Only the old id text inside the attribute is replaced, so the rest
                            // of the link is kept.
                            node.Attributes[StringPool.Get(1192530696)].Value = UpdateLinkValue(linkValue, newNodeId);
                            status = ResolverStatus.ValueUpdated;
                        }
                    }
                }
                if (status != ResolverStatus.None)
                {
                    value = document.DocumentNode.OuterHtml;
                }
            }

            return new ResolverResult
            {
                Value = value,
                Status = status,
            };
        }

        public int GetNodeIdFromLocalLink(string linkValue)
        {
            var groups = this.MatchLocalLink(linkValue);
            // A successful match of the pattern yields four groups, the whole match plus three
            // captures. A failed match yields fewer groups, so any other count is treated as
            // having no id.
            if (groups.Count != 4)
            {
                return 0;
            }
            return groups[2].ToInt();
        }

        public string UpdateLinkValue(string linkValue, int newNodeId)
        {
            // Both ids are formatted with the same pattern, so the replacement targets exactly the
            // text that was parsed. Every occurrence of that text in the link is replaced.
            var linkValueString = string.Format(StringPool.Get(1192530677), GetNodeIdFromLocalLink(linkValue));
            var newIdString = string.Format(StringPool.Get(1192530677), newNodeId);
            return linkValue.Replace(linkValueString, newIdString);
        }

        private GroupCollection MatchLocalLink(string linkValue)
        {
            var match = Regex.Match(linkValue, StringPool.Get(1192530664));
            return match.Groups;
        }

        public ResolverResult ResolveMediaLinks(object value, string propertyEditorAlias, ImportState state)
        {
            var newImagePath = new List<string>();
            // Each item may be a UDI holding a GUID or a plain numeric node id. The GUID form is
            // tried first. Items without a resolvable file name are skipped.
            foreach (string item in CMSImport.Extensions.TypeExtensions.StringExtensions.ToList(value.AsString()))
            {
                string realGuid = UmbracoIdHelper.GetGUIDStringFromUDI(item);
                var nodeEntity = !string.IsNullOrEmpty(realGuid)
                    ? new ExportNodeEntity(realGuid, DataProvider.DataSource)
                    : new ExportNodeEntity(item.ToInt(), DataProvider.DataSource);
                var file = MediaHelper.GetFileName(nodeEntity, DataProvider.DataSource);
                if (string.IsNullOrEmpty(file))
                {
                    continue;
                }

                newImagePath.Add(file);
            }

            if (newImagePath.HasAny())
            {
                // The file names are joined into CSV in source order. When nothing resolves, the
                // result has status None and no Value.
                return new ResolverResult { Status = ResolverStatus.ValueUpdated, Value = newImagePath.ToCsv() };
            }

            return new ResolverResult { Status = ResolverStatus.None };
        }

        public string ResolveMediaPath(string path)
        {
            return MediaHelper.GetUmbracoPath(path, DataProvider.DataSource);
        }

        public string ResolveMediaName(string fileName)
        {
            return MediaHelper.GetUmbracoFileName(this.GetMediaFileTemplate(fileName), DataProvider.DataSource);
        }

        private string GetMediaFileTemplate(string fileName)
        {
            fileName = MediaImportHelper.ReplaceMediaFolder(fileName);
            return MediaImportHelper.GetImageUrlWithoutDimensions(fileName);
        }

        /// <summary>
        /// The reference to the data provider.
        /// </summary>
        public DataProvider DataProvider
        {
            get { return this; }
        }

        /// <summary>
        /// Returns or sets if this data provider is supported in the current CMSImport version.
        /// </summary>
        public override bool IsSupported
        {
            // Not supported under a trial license.
            get { return !ProductLicense.Instance.IsTrial(); }
        }

        /// <summary>
        /// Allow the state import relation be stored on the source key.
        /// </summary>
        public override bool StoreImportStateGuidOnDataSourceKey
        {
            get { return false; }
        }

        public override string DefaultPrimaryKeyField
        {
            get { return StringPool.Get(1192530687); }
        }

        public override string DefaultForeignKeyField
        {
            get { return StringPool.Get(1192530634); }
        }

        public override string DefaultRecursiveForeignKeyField
        {
            get { return StringPool.Get(1192530634); }
        }
    }

    /// <summary>
    /// Data provider form for the Umbraco content data provider.
    /// </summary>
    [DataProviderForm(DataProviderAlias = "Umbraco content")]
    public class UmbracoContentDataProviderForm : DataProviderForm, IWizardNextButtonHandler
    {
        private readonly TextBox dataSourceTextBox = new TextBox();
        private readonly DropDownList contentTypeDropDownList = new DropDownList();
        private readonly TextBox startNodeTextBox = new TextBox();
        private readonly CheckBox importStartNodeAlsoCheckBox = new CheckBox();
        private readonly PlaceHolder optionsPlaceHolder = new PlaceHolder();
        private readonly Feedback mediaLocationFeedback = new Feedback();
        private UmbracoContentDataProvider dataProvider;

        private bool dataSourceChanged;

        private bool canGoNext;

        /// <summary>
        /// Constructor where the data provider settings form is initiated.
        /// </summary>
        public UmbracoContentDataProviderForm()
        {
        }

        /// <summary>
        /// This method runs when loading the data provider in the settings page. This method makes
        /// it possible to display and configure the settings needed to import from the current
        /// provider.
        /// </summary>
        /// <param name="e">
        /// The standard EventArgs
        /// </param>
        protected override void OnInit(EventArgs e)
        {
            // ReSharper disable DoNotCallOverridableMethodsInConstructor
            base.OnInit(e);
            // IDs are assigned before the controls are added so that view state and posted values
            // map back to the same controls on postback.
            contentTypeDropDownList.ID = StringPool.Get(1192530618);
            startNodeTextBox.ID = StringPool.Get(1192530592);
            importStartNodeAlsoCheckBox.ID = StringPool.Get(1192530570);
            optionsPlaceHolder.ID = StringPool.Get(1192530545);
            dataSourceTextBox.ID = StringPool.Get(1192530514);
            dataSourceTextBox.CssClass = StringPool.Get(1192530490);
            // When the connection string changes, the form stays on this step so the user can
            // review the freshly loaded content types.
            dataSourceTextBox.TextChanged += this.DataSourceTextChanged;
            this.mediaLocationFeedback.ID = StringPool.Get(1192530464);
            // ReSharper restore DoNotCallOverridableMethodsInConstructor
            var dataSourcePropertyPanel = new PropertyPanel { ID = StringPool.Get(1192530444), Text = StringPool.Get(1192530416).GetText() };
            dataSourcePropertyPanel.Controls.Add(this.dataSourceTextBox);
            var contentTypePropertyPanel = new PropertyPanel { ID = StringPool.Get(1192530388), Text = StringPool.Get(1192530914).GetTextWithDescrtiptionforPropertyPanel(StringPool.Get(1192530367)) };
            contentTypePropertyPanel.Controls.Add(this.contentTypeDropDownList);
            var startNodePropertyPanel = new PropertyPanel { ID = StringPool.Get(1192530311), Text = StringPool.Get(1192530871).GetTextWithDescrtiptionforPropertyPanel(StringPool.Get(1192530291)) };
            startNodePropertyPanel.Controls.Add(this.startNodeTextBox);
            var importStartNodeAlsoPropertyPanel = new PropertyPanel { ID = StringPool.Get(1192530237), Text = StringPool.Get(1192530826).GetTextWithDescrtiptionforPropertyPanel(StringPool.Get(1192530213)) };
            importStartNodeAlsoPropertyPanel.Controls.Add(this.importStartNodeAlsoCheckBox);
            this.mediaLocationFeedback.type = Feedback.feedbacktype.notice;
            this.mediaLocationFeedback.Text = StringPool.Get(1192530154).GetText();
            this.optionsPlaceHolder.Controls.Add(contentTypePropertyPanel);
            this.optionsPlaceHolder.Controls.Add(startNodePropertyPanel);
            this.optionsPlaceHolder.Controls.Add(importStartNodeAlsoPropertyPanel);
            this.Controls.Add(this.mediaLocationFeedback);
            this.Controls.Add(dataSourcePropertyPanel);
            this.Controls.Add(this.optionsPlaceHolder);
            // Child controls must exist before the saved provider's values are copied into them.
            this.EnsureChildControls();

            if (this.GetDataProvider() != null)
            {
                this.dataSourceTextBox.Text = this.GetDataProvider().DataSource;
                this.LoadContentTypes();
            }
        }

        private void DataSourceTextChanged(object sender, EventArgs e)
        {
            this.DataSourceChanged = true;
            this.LoadContentTypes();
        }

        /// <summary>
        /// This method is raised by the system right before the form is rendered. Handle this
        /// method to change all the values needed.
        /// </summary>
        /// <param name="e">
        /// The standard EventArgs
        /// </param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.LoadContentTypes();
            // The content type, start node and checkbox options are shown only for a connection
            // string that validates.
            this.optionsPlaceHolder.Visible = SqlServerHelper.ValidateSqlConnection(this.dataSourceTextBox.Text);
            this.mediaLocationFeedback.Visible = CMSImportConfig.IsUsingDefaultMediaLocation();
        }

        /// <summary>
        /// This method runs in the next step button is pressed. If the method return true it will
        /// go to the next step in the wizard.
        /// </summary>
        /// <returns>
        /// Retrun true or false if the current step is valid
        /// </returns>
        public override bool Validate()
        {
            // The start node is optional. When it is given, it must be numeric and must exist in
            // the source database.
            bool valid = SqlServerHelper.ValidateSqlConnection(this.dataSourceTextBox.Text);
            if (valid)
            {
                if (!string.IsNullOrWhiteSpace(this.startNodeTextBox.Text))
                {
                    if (!this.startNodeTextBox.Text.IsValidNumber() || !this.StartNodeExists())
                    {
                        this.ValidationErrorMessage = StringPool.Get(1192530109);
                        return false;
                    }
                }

                // Validation can pass while the options are hidden. In that case CanGoNext stays
                // false, so the user sees the options before moving on.
                if (this.optionsPlaceHolder.Visible)
                {
                    this.CanGoNext = true;
                }
            }
            else
            {
                this.ValidationErrorMessage = StringPool.Get(1192530065);
            }

            return valid;
        }

        /// <summary>
        /// The textstring in this method is displayed in the settings step in the import wizard. Change
        /// this text to make better instructions.
        /// </summary>
        public override string ImportStepIntroText
        {
            get { return StringPool.Get(1192530037).GetText(); }
        }

        /// <summary>
        /// Binds the content types only once per settings step. After binding, the saved provider's
        /// selections are restored, and a start node of 0 is shown as empty.
        /// </summary>
        private void LoadContentTypes()
        {
            if (SqlServerHelper.ValidateSqlConnection(this.dataSourceTextBox.Text))
            {
                if (!this.ContentTypesInitialized)
                {
                    this.contentTypeDropDownList.DataSource = new ContentTypeEntities(this.dataSourceTextBox.Text).ContentTypes;
                    this.contentTypeDropDownList.DataTextField = StringPool.Get(1192529996);
                    this.contentTypeDropDownList.DataValueField = StringPool.Get(1192529974);
                    this.contentTypeDropDownList.DataBind();
                    this.ContentTypesInitialized = true;
                    // The saved provider's choices are copied only when there is one; a new import
                    // has none.
                    if (this.GetDataProvider() != null)
                    {
                        this.contentTypeDropDownList.SetSelectedValue(this.GetDataProvider().ContentTypeAlias);
                        this.startNodeTextBox.Text = this.GetDataProvider().StartNode == 0 ? string.Empty : this.GetDataProvider().StartNode.ToString();
                        this.importStartNodeAlsoCheckBox.Checked = this.GetDataProvider().ImportStartNodeAlso;
                        this.CanGoNext = true;
                    }
                }
            }
        }

        /// <summary>
        /// This method is automatically run once the dataprovider is set. If the current form
        /// needs any data from the current data provider, then this is the place to get it.
        /// </summary>
        /// <param name="dataProvider">The current selected data provider</param>
        public override void Initialize(DataProvider dataProvider)
        {
            this.SetDataProvider(dataProvider as UmbracoContentDataProvider);
        }

        private bool StartNodeExists()
        {
            var node = new ExportNodeEntity(this.startNodeTextBox.Text.ToInt(), this.dataSourceTextBox.Text);
            return node.Exists;
        }

        /// <summary>
        /// This method is executed before the current settings step is saved. The method should return
        /// the new data provider.
        /// </summary>
        /// <returns>
        /// The new data provider based on all the saved data.
        /// </returns>
        public override DataProvider GetProviderOptions()
        {
            return new UmbracoContentDataProvider 
            { 
                ContentTypeAlias = this.contentTypeDropDownList.SelectedValue, 
                DataSource = this.dataSourceTextBox.Text, 
                StartNode = this.startNodeTextBox.Text.ToInt(), 
                ImportStartNodeAlso = this.importStartNodeAlsoCheckBox.Checked 
            };
        }

        private UmbracoContentDataProvider GetDataProvider()
        {
            return this.dataProvider;
        }

        private void SetDataProvider(UmbracoContentDataProvider value)
        {
            this.dataProvider = value;
        }

        /// <summary>
        ///     Tells if the user needs to initialize the content type dropdownlist; kept in view state
        ///     with the connection string it was bound from, so a postback does not bind the list again
        ///     and lose the choice, while another connection string does.
        /// </summary>
        public bool ContentTypesInitialized
        {
            get { return this.dataSourceTextBox.Text.Equals(this.ViewState["ContentTypesSource"]); }
            set { this.ViewState["ContentTypesSource"] = value ? this.dataSourceTextBox.Text : null; }
        }

        /// <summary>
        ///     Interface method for telling the wizard that the form should go to the next step.
        /// </summary>
        /// <returns> <c>true</c> if this instance [goto next step]; otherwise, <c>false</c> . </returns>
        public bool GotoNextStep()
        {
            // A changed data source blocks the next step even when validation set CanGoNext.
            return this.CanGoNext && !this.DataSourceChanged;
        }

        /// <summary>
        ///     If the dataprovider is changed. If set to true the gotoNextStep is false
        /// </summary>
        public bool DataSourceChanged
        {
            get { return this.dataSourceChanged; }
            set { this.dataSourceChanged = value; }
        }

        /// <summary>
        ///     Gets or sets if the user can go next in the wizard
        /// </summary>
        public bool CanGoNext
        {
            get { return this.canGoNext; }
            set { this.canGoNext = value; }
        }
    }
}
namespace CMSImport.UmbracoDataProvider.Dictionary
 {
    /// <summary>
    /// Umbraco data provider used by the import wizard to import dictionary items form an Umbraco install into an other Umbraco install.
    /// </summary>
    [Serializable]
    [DataProvider(Alias = "Umbraco dictionary items", ExcludeForImportProviders = "Member")]
    public class UmbracoDictionaryProvider : DataProvider
    {
        /// <summary>
        /// Constructor where the data provider is initiated.
        /// </summary>
        public UmbracoDictionaryProvider()
        {
        }

        /// <summary>
        /// This is the method that the CMSImport data provider runs to get the data from the source. 
        /// The method requires that the result is inserted into an IDataReader.
        /// </summary>
        /// <returns>
        /// Returns all retrieved data inside the IDatareader
        /// </returns>
        public override IDataReader GetData()
        {
            var dictionaryEntity = new DictionaryEntity(DataSource);
            return dictionaryEntity.GetAllItems().CreateDataReader();
        }

        /// <summary>
        /// This method returns a list of properties that is displayed after the import was completed successfully.
        /// This makes it possible to confirm the options that was chosen in the import process. 
        /// </summary>
        /// <returns>List of options</returns>
        public override List<ProviderConfirmOption> GetConfirmOptions()
        {
            var returnList = new List<ProviderConfirmOption>
                {
                    new 
                        ProviderConfirmOption(StringPool.Get(1192530938).GetText(), 
                                              SqlServerHelper.HidePasswordFromConnectionString(this.DataSource))
                };

            return returnList;
        }

        /// <summary>
        /// Returns or sets if this data provider is supported in the current CMSImport version.
        /// </summary>
        public override bool IsSupported
        {
            get { return !ProductLicense.Instance.IsTrial(); }
        }

        /// <summary>
        /// Allow the state import relation be stored on the source key.
        /// </summary>
        public override bool StoreImportStateGuidOnDataSourceKey
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Data provider form for the Umbraco dictionary data provider.
    /// </summary>
    [DataProviderForm(DataProviderAlias = "Umbraco dictionary items")]
    public class UmbracoDictionaryProviderForm : DataProviderForm
    {
        private readonly TextBox dataSourceTextBox = new TextBox();

        /// <summary>
        /// Constructor where the data provider settings form is initiated.
        /// </summary>
        public UmbracoDictionaryProviderForm()
        {
        }

        /// <summary>
        /// This method runs when loading the data provider in the settings page. This method makes
        /// it possible to display and configure the settings needed to import from the current
        /// provider.
        /// </summary>
        /// <param name="e">
        /// The standard EventArgs
        /// </param>
        protected override void OnInit(EventArgs e)
        {
            // ReSharper disable DoNotCallOverridableMethodsInConstructor
            base.OnInit(e);
            // ReSharper restore DoNotCallOverridableMethodsInConstructor
            var dataSourcePropertyPanel = new PropertyPanel { ID = StringPool.Get(1192529953), Text = StringPool.Get(1192530416).GetText() };
            this.dataSourceTextBox.CssClass = StringPool.Get(1192529921);
            dataSourcePropertyPanel.Controls.Add(this.dataSourceTextBox);
            this.Controls.Add(dataSourcePropertyPanel);
            this.EnsureChildControls();
        }

        /// <summary>
        /// This method runs in the next step button is pressed. If the method return true it will
        /// go to the next step in the wizard.
        /// </summary>
        /// <returns>
        /// Retrun true or false if the current step is valid
        /// </returns>
        public override bool Validate()
        {
            return SqlServerHelper.ValidateSqlConnection(this.dataSourceTextBox.Text);
        }

        /// <summary>
        /// This method is automatically run once the dataprovider is set. If the current form
        /// needs any data from the current data provider, then this is the place to get it.
        /// </summary>
        /// <param name="dataProvider">The current selected data provider</param>
        public override void Initialize(DataProvider dataProvider)
        {
            // Values are copied only from a provider of this type. Any other provider leaves the
            // text box as it is.
            if (dataProvider is UmbracoDictionaryProvider)
            {
                this.dataSourceTextBox.Text = dataProvider.DataSource;
            }
        }

        /// <summary>
        /// This method is executed before the current settings step is saved. The method should return
        /// the new data provider.
        /// </summary>
        /// <returns>
        /// The new data provider based on all the saved data.
        /// </returns>
        public override DataProvider GetProviderOptions()
        {
            return new UmbracoDictionaryProvider { DataSource = this.dataSourceTextBox.Text };
        }
    }

}
