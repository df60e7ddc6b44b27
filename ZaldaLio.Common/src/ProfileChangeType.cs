namespace TorveRex.Bizlogic.Profile
{
	/// <summary>
	/// 概况：指示<see cref="IProfile"/>的改变类型。
	/// </summary>
	public enum ProfileChangeType
	 {
		/// <summary>
		/// 名称变化。
		/// </summary>
		Name,

		/// <summary>
		/// 只读变化。
		/// </summary>
		ReadOnly,

		/// <summary>
		/// 设置变化。
		/// </summary>
		SetValue,

		/// <summary>
		/// 删除项变化。
		/// </summary>
		RemoveEntry,

		/// <summary>
		/// 删除节变化。
		/// </summary>
		RemoveSection,

		/// <summary>
		/// 其它变化。
		/// </summary>
		Other
	}
}
