// SHELLS (temporary)
using System;
using System.Collections.Generic;


namespace C1.WPF.Document
{
    
    public class C1LinearBrush : C1Brush { public override int GetHashCodeInt() { return 0; } public override void Serialize(C1.WPF.Document.Serialization.C1WriterBase w) {} public override void Deserialize(C1.WPF.Document.Serialization.C1ReaderBase r) {} }
    public class C1RadialBrush : C1Brush { public override int GetHashCodeInt() { return 0; } public override void Serialize(C1.WPF.Document.Serialization.C1WriterBase w) {} public override void Deserialize(C1.WPF.Document.Serialization.C1ReaderBase r) {} }
    public class GradientStop {}
}

