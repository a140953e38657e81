using System.Text;

/*reading of the scheme file*/
public partial class Storage
{
    /*reads back the records that Save wrote to schemes-enc.dat; no file, no records*/
    private void Load()
    {
        var path = SchmesPath("-enc");
        if (!System.IO.File.Exists(path)) return;
        var chipher = ConvertHexStringToByteArray(System.IO.File.ReadAllText(path));
        var plain = aes.CreateDecryptor().TransformFinalBlock(chipher, 0, chipher.Length);
        var text = new System.IO.StringReader(Encoding.UTF8.GetString(plain));
        string head;
        while ((head = text.ReadLine()) != null)
        {
            // Header "name level type", then the player line, and the correct line for 'C'.
            var f = head.Split(' ');
            var rec = new SchemesRecord();
            rec.name = f[0].Replace('_', ' ');
            rec.level = int.Parse(f[1]);
            rec.type = new SchemeType(f[2][0]);
            rec.player = Scheme.FromString(filedCfg, text.ReadLine());
            // An artifact's solution is its base scheme: every symbol turned back into its element.
            if (rec.type.type == 'C')
                rec.correct = Scheme.FromString(filedCfg, text.ReadLine());
            else
                rec.correct = new Scheme(rec.player);
            rec.active = rec.correct.getActive();
            records[rec.name] = rec;
        }
    }
}
