using System;
using System.Data;
namespace TorveRex.Bizlogic.Profile
{
	/// <summary>
	/// 概况：表示.NET版本INI文件的接口。
	/// </summary>
	public interface IProfile : IReadOnlyProfile , ICloneable 
	{
		//-----属性-----
		/// <summary>
		/// 获取或设置此 <b>Ini</b> 的文件名。
		/// </summary>
		/// <example>
		/// 以下示例演示文件名的用法：
		/// <code>
		/// Ini ini = new Ini("example.ini");
		/// string name = ini.Name;
		/// ini.Name = "example2.ini";
		/// </code>
		/// </example>
		string Name { get; set; }

		/// <summary>
		/// 获取 <b>Ini</b> 的默认文件名。
		/// </summary>
		/// <remarks>
		/// Ini 的默认文件名是调用执行程序集的配置文件路径去掉.config的路径名。
		/// </remarks>
		string DefaultName { get;}

		/// <summary>
		/// 获取或设置 <b>Ini</b> 的一个值，该值指示是否为只读模式打开。
		/// </summary>
		bool ReadOnly{get;set;}
		//-----方法-----
		/// <summary>
		/// 将指定的节中的 <paramref name="section" /> 中的 <paramref name="entry" /> 设置成指定的值 <paramref name="value" />。
		/// 如果该节不存在，则自动创建节。如果该项不存在，则自动创建项。
		/// </summary>
		/// <param name="section">节名称。</param>
		/// <param name="entry">项名称。</param>
		/// <param name="value">值。</param>
		/// <returns>如果设置成功，则为 <b>true</b>，否则为 <b>false</b>。</returns>
		/// <exception cref="IOException">设置不成功，出现磁盘读写错误。</exception>
		void SetValue(string section, string entry, object value);


		/// <summary>
		/// 删除节中的一项。
		/// </summary>
		/// <param name="section">节名称。</param>
		/// <param name="entry">项名称。</param>
		/// <remarks>
		/// 该方法只用来删除该节中的某一项，不会删除节，指示如果节中不含有任何项，则该节仍然存在。
		/// </remarks>
		void RemoveEntry(string section, string entry);

		/// <summary>
		/// 删除整个节。
		/// </summary>
		/// <param name="section">节名称。</param>
		void RemoveSection(string section);

		/// <summary>
		/// 将 <b>Ini</b> 设置成与 <paramref name="ds" /> 相同。
		/// </summary>
		/// <param name="ds"><b>DataSet</b>，该<b>DataSet</b>必须与 <b>Ini</b> 的架构相同。</param>
		/// <remarks>
		/// <b>DataSet</b> 的架构规定如下：
		/// <list type="table">
		/// <item>
		/// <term><b>名称</b></term>
		/// <term><b>类型</b></term>
		/// <term><b>是否必须</b></term>
		/// <description><b>描述</b></description>
		/// </item>
		/// <item>
		/// <term>Ini</term>
		/// <term>DataTable</term>
		/// <term>√</term>
		/// <description><b>DataSet</b> 中的每个表对应 Ini 的一个节。</description>
		/// </item>
		/// <item>
		/// <term>名称</term>
		/// <term><c>System.String</c></term>
		/// <term>√</term>
		/// <description>对应 Ini 的节名称。</description>
		/// </item>
		/// <item>
		/// <term>Name</term>
		/// <term><c>System.String</c></term>
		/// <term>√</term>
		/// <description>对应 Ini 的项。</description>
		///	</item>
		/// <item>
		/// <term>Value</term>
		/// <term><c>System.String</c></term>
		/// <term>√</term>
		/// <description>对应 Ini 的值。</description>
		/// </item>
		/// </list>
		/// </remarks>
		void SetDataSet(DataSet ds);


		/// <summary>
		/// 克隆此 <b>Ini</b>，返回只读克隆。
		/// </summary>
		/// <returns>获取此 <b>Ini</b>的只读克隆。</returns>
		IReadOnlyProfile CloneReadOnly();	
	
		/// <summary>
		/// Changing is raised before a change and Changed after it; ProfileChangeType names which
		/// kind of change it was.
		/// </summary>
		event ProfileChangingHandler Changing;
		event ProfileChangedHandler Changed;
	}
}
