/*
 * Renders the message panel's toolbar into the caller's builder, in a fixed order: partition
 * dropdown, start dropdown, a value field only for offset or timestamp starts, limit dropdown, Go,
 * and a produce button for topics that are not internal. Each control reads the component's
 * current state (_partition, _from, _value, _limit, _reading, _invalid) and reports changes
 * through a callback back into this class, so the next render shows the new choice. While _reading
 * is true, the field and Go are disabled.
 */
using System.Globalization;
using BriroTor.Contracts.Messages;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Screens.Cluster;

public sealed partial class TopicMessages
{
    /// <summary>
    /// Тулбар панели: раздел, старт и лимит, поле смещения или времени (только
    /// для этих стартов), Go и — для не внутреннего топика — запись сообщения.
    /// </summary>
    private void ToolbarContent(RenderTreeBuilder bar)
    {
        // Sequence numbers are fixed literals so the renderer can match frames between renders; a
        // new control needs its own unused number within this fragment.
        bar.OpenComponent<ToolbarDropdown>(7);
        bar.AddComponentParameter(8, "Id", Id + "-partition");
        bar.AddComponentParameter(9, "Label", Text["TopicMessages_Partition"].Value);
        bar.AddComponentParameter(10, "Options", Partitions);
        bar.AddComponentParameter(11, "Value", _partition);
        bar.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, ChoosePartition));
        bar.CloseComponent();

        bar.OpenComponent<ToolbarDropdown>(13);
        bar.AddComponentParameter(14, "Id", Id + "-start");
        bar.AddComponentParameter(15, "Label", Text["TopicMessages_Start"].Value);
        bar.AddComponentParameter(16, "Options", Starts);
        // The start is passed as the enum's name, and ChooseStart gets back the chosen option's
        // text.
        bar.AddComponentParameter(17, "Value", _from.ToString());
        bar.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, ChooseStart));
        bar.CloseComponent();

        // Значение нужно только смещению и времени; для Latest и Earliest поля нет.
        if (_from is ReadFrom.Offset or ReadFrom.Timestamp)
        {
            bar.OpenElement(19, "span");
            bar.AddAttribute(20, "class", "topic-messages-value");
            // Adds the attribute whose name Scope holds, with no value.
            bar.AddAttribute(21, Scope);
            // Ctrl+Enter или Cmd+Enter в поле читает, как Go.
            bar.AddAttribute(22, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, PressInFieldAsync));
            bar.OpenComponent<TextField>(23);
            bar.AddComponentParameter(24, "Id", Id + "-value");
            bar.AddComponentParameter(25, "Value", _value);
            // Each keystroke's text goes to Type, which owns _value.
            bar.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, Type));
            bar.AddComponentParameter(27, "Placeholder", _from == ReadFrom.Offset
                ? Text["TopicMessages_OffsetPlaceholder"].Value
                : Text["TopicMessages_TimestampPlaceholder"].Value);
            bar.AddComponentParameter(28, "Monospace", true);
            // Only an offset is plain digits; a timestamp field takes free text.
            bar.AddComponentParameter(29, "Numeric", _from == ReadFrom.Offset);
            // The field is marked invalid exactly while _invalid holds something, and InvalidText
            // supplies the message shown with it.
            bar.AddComponentParameter(30, "Invalid", _invalid is not null);
            bar.AddComponentParameter(31, "Error", InvalidText);
            bar.AddComponentParameter(32, "Disabled", _reading);
            bar.AddComponentParameter(33, "aria-label", _from == ReadFrom.Offset
                ? Text["TopicMessages_Offset"].Value
                : Text["TopicMessages_Timestamp"].Value);
            // Keeps the rendered TextField instance in _field so the component can reach it
            // directly.
            bar.AddComponentReferenceCapture(34, field => _field = (TextField)field);
            bar.CloseComponent();
            bar.CloseElement();
        }

        bar.OpenComponent<ToolbarDropdown>(35);
        bar.AddComponentParameter(36, "Id", Id + "-limit");
        bar.AddComponentParameter(37, "Label", Text["TopicMessages_Limit"].Value);
        bar.AddComponentParameter(38, "Options", Limits);
        // Invariant culture formats the limit the same way in every user locale.
        bar.AddComponentParameter(39, "Value", _limit.ToString(CultureInfo.InvariantCulture));
        bar.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<string>(this, ChooseLimitAsync));
        bar.CloseComponent();

        // Go читает заново с текущих настроек: первая страница, без курсора.
        bar.OpenComponent<ToolbarButton>(41);
        bar.AddComponentParameter(42, "Label", Text["TopicMessages_Go"].Value);
        bar.AddComponentParameter(43, "Icon", "run/run");
        bar.AddComponentParameter(44, "ShowLabel", true);
        bar.AddComponentParameter(45, "Disabled", _reading);
        // The cast picks the parameterless Func<Task> overload of Create for the ReadAsync method
        // group.
        bar.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create(this, (Func<Task>)ReadAsync));
        bar.CloseComponent();

        // Во внутренний топик кластера не пишут, как и в меню проводника.
        if (!Internal)
        {
            // The separator appears only together with the produce button, so an internal topic's
            // toolbar ends at Go with no trailing divider.
            bar.OpenComponent<ToolbarSeparator>(47);
            bar.CloseComponent();
            bar.OpenComponent<ToolbarButton>(48);
            bar.AddComponentParameter(49, "Label", Text["TopicMessages_Produce"].Value);
            bar.AddComponentParameter(50, "Icon", "general/add");
            bar.AddComponentParameter(51, "ShowLabel", true);
            bar.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create(this, OnProduce));
            bar.CloseComponent();
        }
    }
}
