function ({0}) {
    var names = {1}, values = arguments;
    return "{2}".replace(/(?:@|%40)(\w+)/g, function (placeholder, name) {
        var index = names.indexOf(name);
        return index < 0 ? placeholder : encodeURIComponent(values[index]);
    });
}
