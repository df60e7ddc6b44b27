using System;
using System.Data;
namespace TorveRex.Bizlogic.Profile
{
	/// <summary>
	/// 概况：表示.NET版本INI文件的“只读”接口。
	/// </summary>
	public interface IReadOnlyProfile :  ICloneable 
	{
		/// <summary>
		/// 获取 <b>IReadOnlyProfile</b> 的名称。
		/// </summary>
		string Name{get;}

		/// <summary>
		/// 获取指定节(Section)中指定项(Name)的值。
		/// </summary>
		/// <param name="section">节名称。</param>
		/// <param name="entry">项名称。</param>
		/// <returns>如果该项存在，则返回值，否则返回 <B>null</B>。</returns>
		/// <exception cref="ArgumentException"><c>section</c> 或 <c>entry</c> 为 <B>null</B>。
		/// 
		/// </exception>
		object GetValue(string section, string entry);
    
		/// <summary>
		/// 获取指定节(Section)中指定项(Name)的值，返回<see cref="System.String" />类型值。
		/// </summary>
		/// <param name="section">节名称。</param>
		/// <param name="entry">项名称。</param>
		/// <param name="defaultValue">默认值。</param>
		/// <returns>如果该项存在，则返回<see cref="System.String" />类型的值，否则返回<c>defaultValue</c>参数。</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><c>section</c> 为 <B>null</B>。</para>
		/// <para>-或-</para>
		/// <para><c>entry</c> 为 <B>null</B>。</para>
		/// </exception>
		string GetValue(string section, string entry, string defaultValue);

		/// <summary>
		/// 获取指定节(Section)中指定项(Name)的值，返回<see cref="System.Int32"/>类型值。
		/// </summary>
		/// <param name="section">节名称。</param>
		/// <param name="entry">项名称。</param>
		/// <param name="defaultValue">默认值。</param>
		/// <returns>如果该项存在，则返回<see cref="System.Int32"/>类型的值，否则返回<c>defaultValue</c>参数。</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><c>section</c> 为 <B>null</B>。</para>
		/// <para>-或-</para>
		/// <para><c>entry</c> 为 <B>null</B>。</para>
		/// </exception>
		/// <exception cref="FormatException"><c>section</c>或者 <c>entry</c> 中的值格式不对无法转化为<see cref="System.Int32"/>类型。</exception>
		int GetValue(string section, string entry, int defaultValue);

		/// <summary>
		/// 获取指定节(Section)中指定项(Name)的值，返回<see cref="System.Double"/>类型值。
		/// </summary>
		/// <param name="section">节名称。</param>
		/// <param name="entry">项名称。</param>
		/// <param name="defaultValue">默认值。</param>
		/// <returns>如果该项存在，则返回<see cref="System.Double"/>类型的值，否则返回<c>defaultValue</c>参数。</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><c>section</c> 为 <B>null</B>。</para>
		/// <para>-或-</para>
		/// <para><c>entry</c> 为 <B>null</B>。</para>
		/// </exception>
		/// <exception cref="FormatException"><c>section</c>或者 <c>entry</c> 中的值格式不对无法转化为<see cref="System.Double"/>类型。</exception>
		double GetValue(string section, string entry, double defaultValue);


		/// <summary>
		/// 获取指定节(Section)中指定项(Name)的值，返回<see cref="System.Boolean"/>类型值。
		/// </summary>
		/// <param name="section">节名称。</param>
		/// <param name="entry">项名称。</param>
		/// <param name="defaultValue">默认值。</param>
		/// <returns>如果该项存在，则返回<see cref="System.Boolean"/>类型的值，否则返回<c>defaultValue</c>参数。</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><c>section</c> 为 <B>null</B>。</para>
		/// <para>-或-</para>
		/// <para><c>entry</c> 为 <B>null</B>。</para>
		/// </exception>
		/// <exception cref="FormatException"><c>section</c>或者 <c>entry</c> 中的值格式不对无法转化为<see cref="System.Boolean"/>类型。</exception>
		bool GetValue(string section, string entry, bool defaultValue);

		/// <summary>
		/// 判断指定节(Section)中是否存在指定的项(Entry)。
		/// </summary>
		/// <param name="section">节名称。</param>
		/// <param name="entry">项名称。</param>
		/// <returns>如果存在，则为true，否则为false。</returns>
		/// <exception cref="ArgumentNullException"><c>section</c> 为 <B>null</B>。</exception>
		/// <exception cref="ArgumentNullException"><c>entry</c> 为 <B>null</B>。</exception>
		bool HasEntry(string section, string entry);


		/// <summary>
		/// 判断指定的节(Section)是否存在。
		/// </summary>
		/// <param name="section">节名称。</param>
		/// <returns>如果存在，则为true，否则为false。</returns>
		/// <exception cref="ArgumentNullException"><c>section</c> 为 <B>null</B>。</exception>
		bool HasSection(string section);


		/// <summary>
		/// 获取节(Section)中所有项(Entry)的名称。
		/// </summary>
		/// <param name="section">节名称。</param>
		/// <returns>该节中所有项的数组。</returns>
		/// <exception cref="ArgumentNullException"><c>section</c> 为 <B>null</B>。</exception>
		string[] GetEntryNames(string section);

		/// <summary>
		/// 获取所有节(Section)的名称。
		/// </summary>
		/// <returns>所有节名称的数组。</returns>
		string[] GetSectionNames();


		/// <summary>
		/// 获取此 <b>IReadOnlyProfile</b> 中存储的所有信息。
		/// </summary>
		/// <returns>此 <b>IReadOnlyProfile</b> 的副本。</returns>
		DataSet GetDataSet();    
	}
}
