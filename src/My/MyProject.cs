namespace BBtool.My
{
    using Microsoft.VisualBasic.CompilerServices;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    
    
    [StandardModule()]
    [GeneratedCode("MyTemplate", "8.0.0.0")]
    internal sealed class MyProject
    {
        
        private static readonly MyComputer m_Computer = new MyComputer();
        
        internal static MyComputer Computer
        {
            [DebuggerHidden()]
            get
            {
                return m_Computer;
            }
        }
    }
}
