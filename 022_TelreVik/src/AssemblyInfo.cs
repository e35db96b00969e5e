using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// 常规信息通过以下特性集
// 控制。更改这些特性值可修改
// 与程序集关联的信息。
[assembly: AssemblyTitle("TelreVik")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("示例公司")]
[assembly: AssemblyProduct("乐得交易客户系统")]
[assembly: AssemblyCopyright("示例公司")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// 将 ComVisible 设置为 false 使此程序集中的类型
// 不会向 COM 组件公开。  如果需要从 COM 访问此程序集中的类型，
// 则将该类型上的 ComVisible 特性设置为 true。
[assembly: ComVisible(false)]

// 如果此项目向 COM 公开，则下列 GUID 用于类型库的 ID
[assembly: Guid("0fbb8cd7-067f-4bda-8eaf-843311f0135c")]

// 程序集的版本信息由下面四个值组成:
//
//      主版本
//      次版本 
//      生成号
//      修订号
//
// 可以指定所有值，也可以使用以下所示的 "*" 预留版本号和内部版本号
[assembly: AssemblyVersion("22.17.1111.0")]
[assembly: AssemblyFileVersion("22.17.1111.0")]
