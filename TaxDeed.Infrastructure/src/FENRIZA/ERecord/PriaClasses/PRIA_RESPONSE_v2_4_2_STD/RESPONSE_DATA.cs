namespace FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD
{
	#region RESPONSE_DATA
	
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[System.Serializable]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlRootAttribute("RESPONSE_DATA", Namespace="", IsNullable=false)]
	public class RESPONSE_DATA
	{
	
		private PRIA_RESPONSE_Type[] PRIA_RESPONSE_TypeField;
		
		[System.Xml.Serialization.XmlElementAttribute("PRIA_RESPONSE")]
		public PRIA_RESPONSE_Type[] PRIA_RESPONSE_Type {
			get {
				return this.PRIA_RESPONSE_TypeField;
			}
			set {
				this.PRIA_RESPONSE_TypeField = value;
			}
		}
	}
	#endregion
}
