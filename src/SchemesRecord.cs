/*
 * Keeps the named scheme records and persists them. SchemesRecord holds one record and writes
 * itself as text lines. Storage is the single scene instance, reached through getInst after its
 * Awake, and owns the records keyed by name, the current record, the mode flag and the gathered
 * element set. Awake prepares the AES key and IV before calling Load. Save writes every record
 * both as plain text and as an AES-encrypted hex file. Element names are kept separately, one per
 * line, in the persistent data folder.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/*
class for storing full record about schemes:
its name,
its level, player scheme (may false),
active elements
*/
public class SchemesRecord
{
    public string name;
    public Scheme player; /*player scheme or null for bad*/
    public Scheme correct; /*not set*/
    public int level;
    public HashSet<int> active;  /*used elements*/
    public SchemeType type;
    public string hash;
    public SchemesRecord()
    {
        // Levels start at 1; the screen's dropdown maps index 0 to level 1.
        level = 1;
        name = "Noname";
        player = correct = null;
        active = null;
        type = null;
    }
    /// <summary>
    /// Writes a header line of name, level and type letter, with spaces in the name turned into
    /// underscores so the name stays one token. Then it writes the player scheme line and, only for
    /// type 'C', the correct scheme line. A record named "My scheme" at level 2 of type 'C' gives
    /// "My_scheme 2 C" and two scheme lines. player must be set, which SaveNow checks for the
    /// current record.
    /// </summary>
    public void WriteDown(StringBuilder sb)
    {
        // A record with no type is written with type letter 'U'.
        char t = 'U';
        if (type != null) t = type.type;
        sb.AppendFormat("{0} {1} {2}\n", name.Replace(' ', '_'), level, t);
        sb.AppendLine(player.getAsString());
        if (t == 'C')
        {
            sb.AppendLine(correct.getAsString());
        }
    }
}
/*class for storing and restoring sechemes from file
 */
public partial class Storage : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; getInst returns null before that.
    /// </summary>
    private static Storage instance;
    private RijndaelManaged aes;
    public Dictionary<string, SchemesRecord> records;
    public SchemesRecord now; /*current scheme*/
    public FieldConfig filedCfg;
    public int userLevel;
    public string userName;
    public bool bPlayerMode; /*false==master true==player*/
    /// <summary>
    /// Holds 0-based element pool indices; the screens add 1 to get element ids.
    /// </summary>
    public HashSet<int> hElementGathered; /*all elements gathered by user*/
    /// <summary>
    /// One static SHA-1 instance shared by all GetHash calls.
    /// </summary>
    private static SHA1 sha1hash = new SHA1CryptoServiceProvider();
    public static Storage getInst()
    {
        return instance;
    }
    string aesKey = "EFE4A1D4B79F5D1F3D8EA37974DE4C7DC90E7F464492A1A494717B91855D2C4B";
    string aesIV = "D0B795F64FDC6DF3A67F7DA64ACF3C22";
    /// <summary>
    /// Builds paths in the data folder: suffix "" gives schemes.dat, "-enc" gives schemes-enc.dat,
    /// "-key" gives schemes-key.dat.
    /// </summary>
    private string SchmesPath(string suffix = "")
    {
        return Application.dataPath + "/schemes" + suffix + ".dat";
    }
    /// <summary>
    /// Reads two hex digits per byte, so "0A1F" gives {0x0A, 0x1F}. An odd length throws here, and
    /// a non-hex digit makes byte.Parse throw.
    /// </summary>
    public static byte[] ConvertHexStringToByteArray(string hexString)
    {
        if (hexString.Length % 2 != 0)
        {
            throw new UnityException(string.Format("The binary key cannot have an odd number of digits: {0}", hexString));
        }
        byte[] HexAsBytes = new byte[hexString.Length / 2];
        for (int index = 0; index < HexAsBytes.Length; index++)
        {
            string byteValue = hexString.Substring(index * 2, 2);
            HexAsBytes[index] = byte.Parse(byteValue, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
        }

        return HexAsBytes;
    }
    /// <summary>
    /// Unity calls Awake before Start, so other components can use getInst in their Start. Load
    /// runs last, after the cipher is ready.
    /// </summary>
    void Awake()
    {
        instance = this;
        records = new Dictionary<string, SchemesRecord>();
        now = null;
        filedCfg = new FieldConfig(9, 9, 9);
        hElementGathered = new HashSet<int>();
        aes = new RijndaelManaged();
        // With no configured key, a fresh key and IV are generated and written as two hex lines to
        // schemes-key.dat; otherwise the configured hex strings are parsed.
        if (aesKey == null)
        {
            aes.GenerateKey();
            aes.GenerateIV();
            using (var sw = new System.IO.StreamWriter(SchmesPath("-key")))
            {
                var sb = new StringBuilder();
                foreach (var b in aes.Key)
                {
                    sb.Append(b.ToString("X2"));
                }
                sb.AppendLine();
                foreach (var b in aes.IV)
                {
                    sb.Append(b.ToString("X2"));
                }
                sb.Append("\n");
                sw.Write(sb.ToString());
            }
        }
        else
        {
            var key = ConvertHexStringToByteArray(aesKey);
            var IV = ConvertHexStringToByteArray(aesIV);
            aes.Key = key;
            aes.IV = IV;
        }
        Load();
    }
    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// Returns silently when the player scheme is missing or structurally invalid, when the correct
    /// scheme is missing or invalid (checked only for types other than 'A'), or when the name is
    /// empty. A record with a name already present replaces the old one, then every record is
    /// written.
    /// </summary>
    public void SaveNow()
    {
        /*write current schma in file
         */
        if (now == null) return;
        if (now.player == null || !now.player.CheckStruct()) return;
        if (now.type.type != 'A')
        {
            if (now.correct == null || !now.correct.CheckStruct()) return;
        }
        if (now.name.Length < 1) return;
        records[now.name] = now;
        Save();
    }
    /// <summary>
    /// Both files hold all records. The encrypted copy is the UTF-8 text run through one
    /// TransformFinalBlock call with the Awake key and IV, written as uppercase hex, two characters
    /// per byte.
    /// </summary>
    public void Save()
    {
        var sb = new StringBuilder();
        foreach (var rec in records.Values)
        {
            rec.WriteDown(sb);
        }
        var text = sb.ToString();
        using (var sw = new System.IO.StreamWriter(SchmesPath("")))
        {
            sw.Write(text);
        }

        ICryptoTransform transform = aes.CreateEncryptor();
        var plikeTextBytes=new System.Text.UTF8Encoding().GetBytes(text);
        var chipherTextBytes=transform.TransformFinalBlock(plikeTextBytes,0, plikeTextBytes.Length);
        using (var sw = new System.IO.StreamWriter(SchmesPath("-enc")))
        {
            var hexa = new StringBuilder();
            foreach (var b in chipherTextBytes)
            {
                hexa.Append(b.ToString("X2"));
            }
            sw.Write(hexa.ToString());
        }

    }
    /// <summary>
    /// Returns the first 3 bytes of the SHA-1 of the UTF-8 name as 6 uppercase hex characters, so
    /// different names can share a value.
    /// </summary>
    public static string GetHash(string name)
    {
        StringBuilder sb = new StringBuilder();
        byte[] hash = sha1hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(name));
        for (int i = 0; i < 3; i++)
            sb.Append(hash[i].ToString("X2"));
        return sb.ToString();
    }
    /*save all elemnos names in text file*/
    public void SaveElements(IList<string> elements)
    {
        // Overwrites the file, one name per line, in the order LoadElements reads them back.
        var path = $"{Application.persistentDataPath}/elements.txt";
        using (var sw = new System.IO.StreamWriter(path))
        {
            foreach (var s in elements)
            {
                sw.WriteLine(s);
            }
        }
    }

    /*
       load file with elements names
     */
    public List<string> LoadElements()
    {
        // Each line is trimmed. A missing file makes StreamReader throw FileNotFoundException
        // rather than return an empty list.
        var res = new List<string>();
        var path = $"{Application.persistentDataPath}/elements.txt";
        using (var sr = new System.IO.StreamReader(path))
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                res.Add(line.Trim());
            }
        }
        return res;
    }
}
