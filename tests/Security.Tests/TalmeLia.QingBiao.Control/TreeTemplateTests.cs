using System.Linq;
using System.Windows.Forms;
using DSkin.Controls;
using DSkin.DirectUI;
using TalmeLia.QingBiao.Control.Template;
using Xunit;

namespace Security.Tests.TalmeLiaQingBiaoControl
{
    public class TreeTemplateTests
    {
        [Fact]
        public void A_check_item_node_is_drawn_by_its_template_with_the_node_text()
        {
            using (Form form = new Form())
            {
                DSkinTreeView tree = new DSkinTreeView { Dock = DockStyle.Fill };
                form.Controls.Add(tree);
                DSkinTreeViewNode group = new DSkinTreeViewNode { Text = "标书检查", Template = typeof(TViewNodeOpenTemplate) };
                DSkinTreeViewNode item = new DSkinTreeViewNode { Text = "清单项目编码一致性", Name = "QDBM", Template = typeof(BSJCTViewNodeRightLightTemplate) };
                tree.Nodes.Add(group);
                group.Nodes.Add(item);
                group.Open();
                form.Show();
                Application.DoEvents();

                DSkinTreeViewNodeTemplate template = Assert.IsType<BSJCTViewNodeRightLightTemplate>(item.Item.Controls[0]);
                DuiLabel label = template.Controls.OfType<DuiLabel>().Single(l => l.Name == "QDBM");
                Assert.Equal("清单项目编码一致性", label.Text);
            }
        }
    }
}
