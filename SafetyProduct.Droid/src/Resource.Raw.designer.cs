namespace SafetyProduct.Droid
{
	public partial class Resource
	{
		public partial class Raw
		{
			// aapt resource value: 0x7f130000
			public const int InjuryBodyParts = 2131951616;

			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Raw()
			{
			}
		}
	}
}
